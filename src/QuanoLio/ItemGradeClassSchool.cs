/*
 * Recolors a grade or class item: ShowSelected tints the background image, and ShowUnSelected
 * fades the name text.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace QuanoLio
{
    public class ItemGradeClassSchool : MonoBehaviour
    {
        [SerializeField] Image _img;
        [SerializeField] TMP_Text _txtName;

        [SerializeField] Color32 _colorSelected;
        [SerializeField] Color32 _colorTextFade;

        public void ShowSelected()
        {
            _img.color = _colorSelected;
        }

        public void ShowUnSelected()
        {
            _txtName.color = _colorTextFade;
        }
    }
}
