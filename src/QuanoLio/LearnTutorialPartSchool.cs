/*
 * Fills a tutorial screen from APIRequest's school tutorial data on Start while a loading overlay
 * is shown. Empty vocabulary or sentence sections are hidden with their titles. The target text is
 * split into one bullet per entry, and the PDF button is hidden without a URL. A coroutine then
 * enables three layout groups in turn before removing the overlay. With no data, the texts are
 * cleared and the overlay is removed at once. The buttons close the screen or open the video or
 * PDF URL through Application.OpenURL.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace QuanoLio
{
    public class LearnTutorialPartSchool : MonoBehaviour
    {
        [SerializeField] TMP_Text _txtWeek;
        [SerializeField] TMP_Text _txtName;
        [SerializeField] TMP_Text _txtVocal;
        [SerializeField] TMP_Text _txtSentense;
        [SerializeField] Transform _transOKR;
        [SerializeField] GameObject _OKRPrefab;
        [SerializeField] GameObject _objPDF;
        [SerializeField] GameObject _objLoading;
        [SerializeField] GameObject _titleVocal;
        [SerializeField] GameObject _titleSentence;
        [SerializeField] GameObject _titleOKR;

        [SerializeField] VerticalLayoutGroup _verticalBottom;
        [SerializeField] VerticalLayoutGroup _verticalMid;
        [SerializeField] VerticalLayoutGroup _verticalTop;
        // Start is called before the first frame update
        void Start()
        {
            ShowLoading(true);
            ShowData();
        }

        private void ShowLoading(bool _isShow)
        {
            if (_objLoading)
            {
                _objLoading.SetActive(_isShow);
            }
        }

        /// <summary>
        /// With no data, this returns early: ShowOKR and the layout coroutine do not run, and the
        /// three layout groups keep their prefab state.
        /// </summary>
        private void ShowData()
        {
            if (APIRequest.instance.dataTutorialSchool.data == null)
            {
                _txtWeek.text = "";
                _txtName.text = "";
                _txtVocal.text = "";
                _txtSentense.text = "";
                _objPDF.SetActive(false);
                ShowLoading(false);
                return;
            }

            _txtWeek.text = APIRequest.instance.dataTutorialSchool.data.week;
            _txtName.text = APIRequest.instance.dataTutorialSchool.data.name;
            if (string.IsNullOrEmpty(APIRequest.instance.dataTutorialSchool.data.vocalbulary))
            {
                _txtVocal.gameObject.SetActive(false);
                _titleVocal.SetActive(false);
            }
            else
            {
                _txtVocal.text = APIRequest.instance.dataTutorialSchool.data.vocalbulary;
            }

            if (string.IsNullOrEmpty(APIRequest.instance.dataTutorialSchool.data.sentence))
            {
                _txtSentense.gameObject.SetActive(false);
                _titleSentence.SetActive(false);
            }
            else
            {
                _txtSentense.text = APIRequest.instance.dataTutorialSchool.data.sentence;
            }

            // A present URL leaves the PDF object in whatever active state the prefab gave it.
            if (string.IsNullOrEmpty(APIRequest.instance.dataTutorialSchool.data.urlPdf))
            {
                _objPDF.SetActive(false);
            }
            ShowOKR();

            StartCoroutine(UpdateFrame());
        }

        /// <summary>
        /// Each ';'-separated piece becomes one prefab instance prefixed with "- ". For example,
        /// "Read;Write" yields "- Read" and "- Write", while a trailing ';' as in "Read;" adds an
        /// extra "- " line for the empty piece.
        /// </summary>
        private void ShowOKR()
        {
            if(string.IsNullOrEmpty(APIRequest.instance.dataTutorialSchool.data.target))
            {
                _titleOKR.SetActive(false);
                return;
            }

            string[] _arrayOKR = APIRequest.instance.dataTutorialSchool.data.target.Split(';');
            for (int _i = 0; _i < _arrayOKR.Length; _i++)
            {
                TMP_Text _txtOKR = Instantiate(_OKRPrefab, _transOKR).GetComponent<TMP_Text>();
                _txtOKR.text = $"- {_arrayOKR[_i]}";
            }
        }

        /// <summary>
        /// Waits for the end of the frame so the freshly instantiated target items exist. It then
        /// enables the bottom, mid and top groups in that order, 0.1 s apart. The overlay is hidden
        /// about 0.3 s after that first frame.
        /// </summary>
        private IEnumerator UpdateFrame()
        {
            yield return new WaitForEndOfFrame();
            _verticalBottom.enabled = true;
            yield return new WaitForSeconds(0.1f);
            _verticalMid.enabled = true;
            yield return new WaitForSeconds(0.1f);
            _verticalTop.enabled = true;
            yield return new WaitForSeconds(0.1f);
            ShowLoading(false);
        }

        public void OnClickBack()
        {
            // Destroys the whole tutorial screen object together with its children, including the
            // instantiated target items.
            Destroy(gameObject);
        }

        public void OnClickWatchVideo()
        {
            // Checks both for missing data and for an empty video URL before opening, so a tap
            // with nothing to show does nothing.
            if (APIRequest.instance.dataTutorialSchool.data != null && !string.IsNullOrEmpty(APIRequest.instance.dataTutorialSchool.data.urlVideo))
            {
                Application.OpenURL(APIRequest.instance.dataTutorialSchool.data.urlVideo);
            }
        }

        public void OnClickWatchDocument()
        {
            if (!string.IsNullOrEmpty(APIRequest.instance.dataTutorialSchool.data.urlPdf))
            {
                Application.OpenURL(APIRequest.instance.dataTutorialSchool.data.urlPdf);
            }
        }
    }
}
