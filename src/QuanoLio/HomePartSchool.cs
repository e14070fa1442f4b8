/*
 * Drives one roadmap entry. Setters store values into _data, and three show methods paint the
 * entry from the colors and sprites in _config. SetScorePart chooses the state from the score and
 * the jalnenix-call flag already in _data. setPartReport and setPartJalnenixCall force a passed or
 * current look when DataManager reports the lesson complete. InitPart must run before any show
 * method, and setPartJalnenixCall before SetScorePart if the flag should count. OnClickPart hands
 * _data to DataManager and posts HOME_ONCLICK_PART.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace QuanoLio
{
    /// <summary>
    /// One roadmap entry; the score and the jalnenix-call flag decide which of the three states
    /// (passed, current, locked) it shows.
    /// </summary>
    public class HomePartSchool : MonoBehaviour
    {
        [SerializeField] Image _imgBackground;
        [SerializeField] TextMeshProUGUI _txtName;
        [SerializeField] Image _icon;
        [SerializeField] GameObject _iconLearn; //nếu là part được learn call thì hiện, else hidden

        /// <summary>
        /// Created up front, so every setter can write into it before InitPart or any show method
        /// has run.
        /// </summary>
        public HomePartData _data = new HomePartData();
        /// <summary>
        /// Stays null until InitPart assigns it. Every show method and OnClickPart read it, so they
        /// need InitPart first.
        /// </summary>
        public HomePartConfig _config;

        /// <summary>
        /// The name color is left alone here, so the label keeps whatever color the previous state
        /// gave it.
        /// </summary>
        public void OnShowPassed()
        {
            _imgBackground.color = _config._colorNormal;
            _icon.sprite = _config._iconON;
            _iconLearn.SetActive(false);

        }

        /// <summary>
        /// The label is drawn fully opaque (alpha 255) and the learn icon is shown. The entry is
        /// also flagged current-active in _data.
        /// </summary>
        public void OnShowCurrentLearn()
        {
            _imgBackground.color = _config._colorSelected;
            _icon.sprite = _config._iconON;
            _iconLearn.SetActive(true);
            SetCurrentActive(true);
            _txtName.color = new Color32(77, 76, 76, 255);
            SetCurrentActive(true);
        }

        /// <summary>
        /// Alpha 150 on the same label color dims the name, so a locked entry reads as faded next
        /// to the opaque current one.
        /// </summary>
        public void OnShowDisable()
        {
            _imgBackground.color = _config._colorDisable;
            _icon.sprite = _config._iconOFF;
            _iconLearn.SetActive(false);
            _txtName.color = new Color32(77, 76, 76, 150);
            _iconLearn.SetActive(false);
        }

        public void InitPart(HomePartConfig _homePartConfig)
        {
            _config = _homePartConfig;
        }

        public void SetName(string _name)
        {
            _txtName.text = _name;
            _data._name = _name;
        }

        public void SetCurrentActive(bool _isActive)
        {
            _data._isCurrentActive = _isActive;
        }

        /// <summary>
        /// The flag is read from _data at call time. For example, SetScorePart(0) after
        /// setPartJalnenixCall(true) shows the current state, but the same call before the flag is
        /// set shows the locked state.
        /// </summary>
        public void SetScorePart(int _score)
        {
            _data._scorePart = _score;

            // Any positive score counts as passed, even when the part is also jalnenix-called;
            // zero or a negative score falls through to current or locked.
            if(_score  > 0) // nếu có điểm =>đã học => chuyển trạng thái thành passed
            {
                OnShowPassed();
            }
            else { 
                if (_data._isPartJalnenixCall) // part được jalnenix call đến
                {
                    OnShowCurrentLearn();
                }
                else
                {
                    OnShowDisable();
                }
            }
        }

        public void SetFinal(bool _isFinal)
        {
            _data._isPartFinal = _isFinal;
        }

        public void SetId(int _id)
        {
            _data._idPart = _id;
        }

        public void SetIdLesson(int _id)
        {
            _data._idLesson = _id;
        }

        public void SetIdUnit(int _id)
        {
            _data._idUnit = _id;
        }

        public void setPartCode(string _code)
        {
            _data._partCode = _code;
        }

        /// <summary>
        /// The name always becomes "Report", whatever the argument is. Unless the lesson is
        /// complete, the entry's colors and sprites are left unchanged.
        /// </summary>
        public void setPartReport(bool _isReport)
        {
            SetName("Report");
            _data._isPartRepot = _isReport;

            if (DataManager.Instance.jalnenixKeyBool.isLessonComplete)
            {
                SetCurrentActive(true);
                OnShowPassed();
            }
        }

        /// <summary>
        /// With the lesson complete, the stored score picks the look: 0 gives current and any other
        /// value gives passed. A negative score also lands on passed here, unlike in SetScorePart.
        /// Both branches mark the entry current-active.
        /// </summary>
        public void setPartJalnenixCall(bool _isJalnenixCall)
        {
            _data._isPartJalnenixCall = _isJalnenixCall;   

            if (DataManager.Instance.jalnenixKeyBool.isLessonComplete)
            {
                if (_data._scorePart == 0)
                {
                    OnShowCurrentLearn();
                    SetCurrentActive(true);
                }
                else
                {
                    OnShowPassed();
                    SetCurrentActive(true);
                }
            }
        }

        public void SetIdInlist(int _id)
        {
            _data._idPartInList = _id;
        }

        public void SetComplete(bool _isComplete)
        {
            _data._isCompletePart = _isComplete;
        }

        /// <summary>
        /// Practice and WrapUp parts turn the progress display on, and every other part type turns
        /// it off. _data is stored in DataManager before the event is posted, so listeners can read
        /// it from there.
        /// </summary>
        public void OnClickPart()
        {
            if(_config._partType == PART_TYPE.Practice || _config._partType == PART_TYPE.WrapUp)
            {
                DataManager.Instance.quanoLioConfig._isShowProgressGame = true;
            }else
            {
                DataManager.Instance.quanoLioConfig._isShowProgressGame = false;
            }
            SoundManager.instance.PlayFxSound("roadmap_onclick");

            DataManager.Instance._homePartData = _data;
            this.PostEvent(EventID.HOME_ONCLICK_PART, _data);
        }

        /// <summary>
        /// A null guide is ignored. Otherwise the guide is re-parented under this entry and then
        /// given a fixed half scale and a fixed anchored offset, overriding whatever scale and
        /// position it had before.
        /// </summary>
        public void ShowGuding(GameObject guiding)
        {
            if (guiding == null) return;
            guiding.transform.SetParent(transform);
            guiding.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            guiding.GetComponent<RectTransform>().anchoredPosition = new Vector2(170, -50);
            guiding.SetActive(true);
        }
    }
}
