/*
 * Runs the school home screen through events. Start shows the loading panel and registers one
 * handler per EventID. Scene panels such as home, part, top, download and block-input are toggled
 * with SetActive. Popup and overlay prefabs are instantiated anew on each event, popups under
 * _canvasPopup and home overlays under _transHome. Handlers cast the event parameter to bool, or
 * to LessonInfoSchool for HOME_SHOW_INFO_PART. On PC, _bottomFakePC is switched along with the
 * bottom menu and the part panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace QuanoLio
{
    public class HomeUIManagerSchool : MonoBehaviour
    {
        public void Start()
        {
            RegisterCallBack();
        }

        [SerializeField] GameObject _panelHome;
        [SerializeField] GameObject _panelTop;
        [SerializeField] GameObject _panelPart;
        [SerializeField] GameObject _bottomMenu;
        [SerializeField] GameObject _panelLoading;
        [SerializeField] GameObject _blockInput;
        [SerializeField] GameObject _panelDownload;
        [SerializeField] GameObject _panelReport;
        [SerializeField] GameObject _panelVoteEnergy;
        [SerializeField] GameObject _panelEndLevelTotal;
        [SerializeField] GameObject _panelToday;

        [SerializeField] Transform _canvasPopup;
        [SerializeField] Transform _canvasNotSafePopup;
        [SerializeField] Transform _transHome;

        [SerializeField] TMP_Text _txtTitle;
        [SerializeField] TMP_Text _txtLevel;

        [SerializeField] GameObject _bottomFakePC;
        [SerializeField] VerticalLayoutGroup _verticalPanelHome;
        [SerializeField] VerticalLayoutGroup _verticalPanelPart;

        [SerializeField] ScrollRect _scrollRect;


        /// <summary>
        /// Drops the references to several panels and popup prefabs when this manager is destroyed.
        /// </summary>
        void OnDestroy()
        {
            _bottomMenu = null;
            _panelLoading = null;
            _panelVoteEnergy = null;
            _popupLearnGuide = null;
            _popupNetworkError = null;
            _panelReport = null;
        }

        private void RegisterCallBack()
        {
            // The loading panel goes up before any handler exists. Only SHOW_LOADING_ALL with
            // false, or a failed profile load, takes it down here.
            ShowLoadingAll(true); //start loading all

            // Each lambda casts the parameter to the type its handler expects. Posting an event
            // with a different payload type throws InvalidCastException inside the handler.
            this.RegisterListener(EventID.HOME_LOADING_PROFILE_SUCCESS, (param) => CheckLoadingProfileSuccess((bool)param));

            this.RegisterListener(EventID.HOME_SHOW_HOME, (param) => OnHomeShowHome((bool)param));

            this.RegisterListener(EventID.HOME_SHOW_BLOCK_INPUT, (param) => ShowBlockInput((bool)param));

            this.RegisterListener(EventID.HOME_SHOW_PART, (param) => OnHomeShowPart((bool)param));

            this.RegisterListener(EventID.HOME_SHOW_INFO_PART, (param) => ShowInfoPart((LessonInfoSchool)param));

            this.RegisterListener(EventID.SHOW_LOADING_CIRCLE, (param) => ShowLoadingCircle((bool)param));

            this.RegisterListener(EventID.SHOW_LOADING_ALL, (param) => ShowLoadingAll((bool)param));

            this.RegisterListener(EventID.SHOW_BOTTOM_MENU, (param) => OnShowBottomMenu((bool)param));

            this.RegisterListener(EventID.HOME_SHOW_LEARN_GUIDE, (param) => ShowPopupLearnGuide());

            this.RegisterListener(EventID.HOME_SHOW_END_LEVEL_TOTAL, (param) => ShowPanelEndLevelTotal());

            this.RegisterListener(EventID.HOME_SHOW_TODAY_LEARN, (param) => ShowPanelTodayLearn());

            this.RegisterListener(EventID.HOME_SHOW_DOWNLOAD, (param) => ShowPanelDownload());

            this.RegisterListener(EventID.HOME_SHOW_REPORT, (param) => ShowPanelReport());

            this.RegisterListener(EventID.SHOW_NETWORK_DISCONNECT, (param) => ShowNetworkError());

            this.RegisterListener(EventID.HOME_SHOW_VOTE_ENERGY, (param) => ShowPanelVoteEnergy());
        }

        /// <summary>
        /// The level number comes from DataManager. The title is the school's current class when
        /// profile data exists, and "QuanoLio" otherwise.
        /// </summary>
        private void ShowInfoLevel()
        {
            _txtLevel.text = $"Level {DataManager.Instance.jalnenixKeyInt.level}";
            if(APIRequest.instance.profileUser.data != null)
            {
                _txtTitle.text = APIRequest.instance.profileUser.data.schoolInfo.school_current_class;
            }
            else
            {
                _txtTitle.text = "QuanoLio";
            }
        }

        /// <summary>
        /// A successful load shows the home panel and level info but leaves the loading panel as it
        /// is. A failed load only hides the loading panel.
        /// </summary>
        private void CheckLoadingProfileSuccess(bool _isDone)
        {
            if (_isDone)
            {
                _panelHome.SetActive(true);

                ShowInfoLevel();
            }
            else
            {
                _panelLoading.SetActive(false);
            }
        }

        //Show error
        [Header("Popup Normal")]
        [SerializeField] GameObject _popupNetworkError;
        [SerializeField] GameObject _popupLearnGuide;
        /// <summary>
        /// Every event instantiates a new copy, so repeated disconnect events stack several popups.
        /// </summary>
        private void ShowNetworkError()
        {
            if (_popupNetworkError)
            {
                Instantiate(_popupNetworkError, _canvasPopup);
            }
        }


        private void ShowLoadingAll(bool _isShow)
        {
            if (_panelLoading)
            {
                _panelLoading.SetActive(_isShow);
            }
        }

        private void ShowLoadingCircle(bool _isShow)
        {
            if(_isShow)
            {
                // The waiting circle is parented under the popup canvas so it draws above the
                // panels.
                WaitingCycle.WaitingForResponse(_canvasPopup);
            }else
            {
                WaitingCycle.HideCycle();
            }
        }


        /// <summary>
        /// The PC bottom bar is toggled only on PC, and only when the bottom menu reference exists.
        /// </summary>
        private void OnShowBottomMenu(bool _isShow)
        {
            if (_bottomMenu)
            {
                _bottomMenu.SetActive(_isShow);
                if (Define.isPC())
                {
                    _bottomFakePC.SetActive(_isShow);
                }
            }
        }

        [Header("Home Part")]
        [SerializeField] Image _imgLessonPart;
        [SerializeField] TextMeshProUGUI _txtLessonNum;
        [SerializeField] TextMeshProUGUI _txtLessonName;
        /// <summary>
        /// The lesson's own sprite wins. When it is null, the image is loaded from the URL and path
        /// of DataManager's current school lesson rather than from _lessonInfo. A _positionLesson
        /// of 3 shows "Lesson 3".
        /// </summary>
        private void ShowInfoPart(LessonInfoSchool _lessonInfo)
        {
            if(_lessonInfo._imgLesson != null)
            {
                _imgLessonPart.sprite = _lessonInfo._imgLesson;
            }
            else {
                DEFINESchool.LoadImage(DataManager.Instance._homeLessonCurrentSchool._urlImg, _imgLessonPart, DataManager.Instance._homeLessonCurrentSchool._path);
            }
            _txtLessonNum.text = $"Lesson {_lessonInfo._positionLesson}";
            _txtLessonName.text = _lessonInfo._nameVI;
        }

        /// <summary>
        /// The normal path shows the waiting circle and swaps panels after
        /// DEFINESchool.TIME_LOADING, also hiding the download panel. The skip path resets
        /// isIgnoreLoadingCircle, so it lasts for a single show and does not touch the download
        /// panel. Hiding deactivates only the part panel.
        /// </summary>
        private void OnHomeShowPart(bool _isShow)
        {
            if (_panelPart)
            {
                if (_isShow)
                {
                    if (Define.isPC())
                    {
                        _bottomFakePC.SetActive(false);
                    }
                    if (!DataManager.Instance.quanoLioConfig.isIgnoreLoadingCircle)
                    {
                        WaitingCycle.WaitingForResponse(_canvasPopup);
                        TaskUtil.Delay(this, () =>
                        {
                            _panelTop.SetActive(false);
                            _panelPart.SetActive(true);
                            _panelDownload.SetActive(false);
                            WaitingCycle.HideCycle();
                            OnShowBottomMenu(false);
                        }, DEFINESchool.TIME_LOADING);
                    }
                    else
                    {
                        DataManager.Instance.quanoLioConfig.isIgnoreLoadingCircle = false;

                        _panelTop.SetActive(false);
                        _panelPart.SetActive(true);
                        OnShowBottomMenu(false);
                    }
                }
                else
                {
                    _panelPart.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Hiding the home panel leaves _panelTop as it is. On PC the fake bottom bar is switched
        /// on whether _isShow is true or false.
        /// </summary>
        private void OnHomeShowHome(bool _isShow)
        {
            if (_panelHome)
            {
                _panelHome.SetActive(_isShow);
                if (_isShow)
                {
                    _panelTop.SetActive(true);
                }
                if (Define.isPC())
                {
                    _bottomFakePC.SetActive(true);
                }
            }
        }

        private void ShowBlockInput(bool _isShow)
        {
            if (_blockInput)
            {
                _blockInput.SetActive(_isShow);
            }
        }

        private void ShowPopupLearnGuide()
        {
            if(_popupLearnGuide)
            {
                Instantiate(_popupLearnGuide, _canvasPopup);
            }
        }

        /// <summary>
        /// Vertical scrolling of the home scroll view is turned off with the overlay, and nothing
        /// in this class turns it back on.
        /// </summary>
        private void ShowPanelEndLevelTotal()
        {
            if (_panelEndLevelTotal)
            {
                Instantiate(_panelEndLevelTotal, _transHome);
                _scrollRect.vertical = false;
            }
        }

        private void ShowPanelTodayLearn()
        {
            if (_panelToday)
            {
                Instantiate(_panelToday, _transHome);
            }
        }

        /// <summary>
        /// A scene panel shown with SetActive rather than instantiated. The delayed branch of
        /// OnHomeShowPart hides it again.
        /// </summary>
        private void ShowPanelDownload()
        {
            if (_panelDownload)
            {
                _panelDownload.SetActive(true);
            }
        }


        private void ShowPanelReport()
        {
            if (_panelReport)
            {
                Instantiate(_panelReport, _canvasPopup);
            }
        }


        private void ShowPanelVoteEnergy()
        {
            if (_panelVoteEnergy)
            {
                Instantiate(_panelVoteEnergy, _canvasPopup);
            }
        }
    }
}
