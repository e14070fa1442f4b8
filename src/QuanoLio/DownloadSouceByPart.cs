/*
 * Connects one part's download to the shared progress state. InitData looks up the part's status
 * entry and reuses the DataGameMapper already registered for the same part id, code, gender and
 * flow. Otherwise it creates one, registers it and starts loading the part. Either way, success
 * increments DEFINESchool._totalPartLoaded and error sets DEFINESchool.isDownloadError.
 */
using Cysharp.Threading.Tasks;
using SharePreferce;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuanoLio
{
    public class DownloadSouceByPart
    {
        private int mCurrentPartID = -1;
        private PartResourcesStatus currentPartResourcesStatus;
        public void InitData(int _idPart)
        {
            mCurrentPartID = _idPart;
            // Find returns null when the part is not in the list, and the next line would then
            // throw, so the part must be listed.
            currentPartResourcesStatus = LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == mCurrentPartID);
            if (DataGameMapper.IsInstanceExists(mCurrentPartID, currentPartResourcesStatus.currentPartCode, currentPartResourcesStatus.currentGender, currentPartResourcesStatus.currentFlow))
            {
                var dataGameMapper = DataGameMapper.GetInstanceByPartId(mCurrentPartID, currentPartResourcesStatus.currentPartCode, currentPartResourcesStatus.currentGender, currentPartResourcesStatus.currentFlow);
                dataGameMapper.RegisterDownloadError(OnDownloadError);
                dataGameMapper.RegisterDownloadSuccess(OnDownloadSuccess);
            }
            else
            {
                var dataGameMapper = new DataGameMapper();
                dataGameMapper.AddInstance(dataGameMapper);
                dataGameMapper.RegisterDownloadError(OnDownloadError);
                dataGameMapper.RegisterDownloadSuccess(OnDownloadSuccess);
                dataGameMapper.StartNewData(mCurrentPartID).Forget();
            }
        }
        public void DownloadIntro(int _idPart)
        {
            IntroGamesController.GetGameDatasByPart(_idPart).Forget();
        }
        /// <summary>
        /// An error does not increment _totalPartLoaded, so a wait for every part to load does not
        /// complete on error.
        /// </summary>
        void OnDownloadError(string content, int code, string errorString)
        {
            DEFINESchool.isDownloadError = true;
        }
        void OnDownloadSuccess(string content, int code, string errorString)
        {
            DEFINESchool._totalPartLoaded++;
        }
    }
}
