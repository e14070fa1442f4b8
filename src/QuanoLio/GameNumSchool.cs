/*
 * Represents one numbered marker in the game progress row. InitData stores a zero-based index,
 * shows it as one-based and hides the connector on the last marker. ShowCurrent styles the marker
 * as passed, current or upcoming relative to the current game index.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace QuanoLio
{
    public class GameNumSchool : MonoBehaviour
    {
        [SerializeField] private GameObject _objPassed;
        [SerializeField] private GameObject _objConnect;
        [SerializeField] private Image _imgCircle;
        [SerializeField] private Image _imgBorder;
        [SerializeField] private Color32 _colorYellow;
        [SerializeField] private Color32 _colorBrown;
        [SerializeField] private Sprite _spCircleYellow;
        [SerializeField] private Sprite _spConnectYellow;
        [SerializeField] private TMP_Text _txtNum;

        private int numGame;
        public void InitData(int _num, bool _isFinal)
        {
            numGame = _num;
            if (_isFinal)
            {
                _objConnect.SetActive(false);
            }
            // For example, index 0 is displayed as "1".
            _txtNum.text = (_num + 1).ToString();
        }
        public void ShowCurrent(int _currentGame)
        {
            // Markers before the current game show the passed object without a border. The current
            // marker gets yellow text and the yellow circle sprite, and later markers only hide
            // the passed object.
            if (numGame < _currentGame)
            {
                _objPassed.SetActive(true);
                _imgBorder.enabled = false;
            }
            else if (numGame == _currentGame)
            {
                _objPassed.SetActive(false);
                _txtNum.color = _colorYellow;
                _imgCircle.sprite = _spCircleYellow;
            }
            else
            {
                _objPassed.SetActive(false);
            }
        }
    }
}
