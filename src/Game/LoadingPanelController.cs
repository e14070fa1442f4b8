/*
 * Update polls every frame. It shows the downloaded and total file counts while
 * isStartGetResourcesGame is set. Once the current part is marked done, it tells the status
 * manager to build the games, and does this only once. A download error clears the flag and shows
 * a failure message.
 */
using QuanoLio;
using TMPro;
using UnityEngine;

/// <summary>
/// The game scene's loading panel: it shows the part's download and starts the part's games once
/// the part's files are ready.
/// </summary>
public class LoadingPanelController : MonoBehaviour
{
    public GameObject panelLoading;
    [HideInInspector]
    public bool isStartGetResourcesGame;

    [SerializeField] TMP_Text _txtProgress;
    [SerializeField] StatusManagerWhilePlayingGame _statusManager;

    /// <summary>
    /// Keeps the game start to one time per panel.
    /// </summary>
    private bool mIsGamesStarted;

    public void SetCurrentDownloadGames(DataGameMapper mapper)
    {
        mapper.RegisterDownloadError((content, code, error) =>
        {
            isStartGetResourcesGame = false;
            _txtProgress.text = "Download failed";
        });
    }

    private void Update()
    {
        if (isStartGetResourcesGame)
        {
            // Shows the counts as, for example, "3/10".
            _txtProgress.text = $"{DEFINESchool.TOTAL_FILE_DOWNLOADED}/{DEFINESchool.TOTAL_FILE_NEED_DOWNLOAD}";
        }
        PartResourcesStatus part = LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == DataManager.Instance.getIdPart());
        // The part may not be listed yet, so null is allowed until it is.
        if (!mIsGamesStarted && part != null && part.statusDoneResources)
        {
            mIsGamesStarted = true;
            _statusManager._StartInstantiateGames = true;
        }
    }

    public void OnListGameLoadingDone()
    {
        isStartGetResourcesGame = false;
        _txtProgress.text = "100%";
    }
}
