/*
 * Prepares and runs the download of every part in LessonAndPartIdentity.partIdentity for the
 * current lesson. Each time the component is enabled, it requests every part's game list and posts
 * CAN_DOWNLOAD once all of them have come back with games. If a request fails, it posts
 * DOWNLOAD_FAILED instead. When DOWNLOAD_START arrives, it creates one DownloadSouceByPart per
 * part and waits on the shared counters in DEFINESchool until every part reports success. It then
 * stores the lesson id and posts DOWNLOAD_SUCCESS. Destroying the component resets those counters
 * and calls DataGameMapper.UseCancellationTokenSource.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace QuanoLio
{
    public class DownloadAllSourceForLessonSchool : MonoBehaviour
    {
        private int _indexTotalGetPartSuccess;

        void Start()
        {
            EventDispatcherExtension.RegisterListener(this, EventID.DOWNLOAD_START, (param) =>
            {
                StartDownloadAllSource().Forget();
            });
        }

        private void OnEnable()
        {
            // Each enable starts a new fetch.
            GetDataLesson().Forget();
        }

        private async UniTaskVoid GetDataLesson()
        {
            // Resetting the counter here makes each fetch count only its own replies.
            _indexTotalGetPartSuccess = 0;
            for (int i = 0; i < LessonAndPartIdentity.partIdentity.Count; i++)
            {
                GetDataPartOfLesson(LessonAndPartIdentity.partIdentity[i].partIdentity);
            }

            // Completes immediately when there are no parts. If any reply fails or returns no
            // games, the count never reaches the total, so CAN_DOWNLOAD is not posted for this
            // fetch.
            await UniTask.WaitUntil(() =>
            {
                return _indexTotalGetPartSuccess == LessonAndPartIdentity.partIdentity.Count;
            });

            EventDispatcherExtension.PostEvent(this, EventID.CAN_DOWNLOAD);
        }

        private void GetDataPartOfLesson(int _idPart)
        {
            CallApiListGame(_idPart, CallbackListGame).Forget();
        }

        private async UniTaskVoid CallApiListGame(int idPart, System.Action<bool> callback)
        {
            bool _isSuccess = await APIRequest.instance.TaskGetListGame(idPart);
            callback.Invoke(_isSuccess);
        }

        public void CallbackListGame(bool _isSuccess)
        {
            if (_isSuccess)
            {
                // A successful call counts only when APIRequest.instance.dataListGame holds a
                // games list.
                if (APIRequest.instance.dataListGame.games != null)
                {
                    _indexTotalGetPartSuccess++;
                }
            }
            else
            {
                Debug.LogError("call back list Game FLASE");
                EventDispatcherExtension.PostEvent(this, EventID.DOWNLOAD_FAILED);
            }
        }

        private async UniTaskVoid StartDownloadAllSource()
        {
            // The target is set before the part downloaders are created, since their success
            // callbacks increment _totalPartLoaded.
            DEFINESchool._totalPartNeedDownload = LessonAndPartIdentity.partIdentity.Count;
            for (int i = 0; i < LessonAndPartIdentity.partIdentity.Count; i++)
            {
                DownloadSouceByPart downloadSouceByPart = new DownloadSouceByPart();
                downloadSouceByPart.InitData(LessonAndPartIdentity.partIdentity[i].partIdentity);

                // Intro data is requested only when the config flag is set. It is not awaited and
                // does not affect the counters.
                if (DataManager.Instance.quanoLioConfig._isDownloadIntro)
                {
                    downloadSouceByPart.DownloadIntro(LessonAndPartIdentity.partIdentity[i].partIdentity);
                }
            }

            await UniTask.WaitUntil(() =>
            {
                return DEFINESchool._totalPartLoaded == DEFINESchool._totalPartNeedDownload;
            });

            // OnDestroy clears both counters, which also ends this wait, so a destroyed component
            // records nothing.
            if (this == null)
            {
                return;
            }
            
            // This id is the one that DEFINESchool._hasDownloadLesson later compares against.
            PlayerPrefs.SetInt(DEFINESchool.LESSON_HAS_DOWNLOADED,DataManager.Instance._homeLessonCurrentSchool._id);
            EventDispatcherExtension.PostEvent(this, EventID.DOWNLOAD_SUCCESS);
        }
        
        private void OnApplicationQuit()
        {
            DataGameMapper.UseCancellationTokenSource();
        }

        private void OnDestroy()
        {
            // These counters are static, so clearing them here keeps a later download from
            // starting with this one's counts.
            DEFINESchool._totalPartLoaded = 0;
            DEFINESchool._totalPartNeedDownload = 0;
            DEFINESchool.TOTAL_FILE_DOWNLOADED = 0;
            DEFINESchool.TOTAL_FILE_NEED_DOWNLOAD = 0;
            DataGameMapper.UseCancellationTokenSource();
        }
    }
}
