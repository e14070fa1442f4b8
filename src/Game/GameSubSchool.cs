using TMPro;
using UnityEngine;

/// <summary>
/// The round's subtitle in English and Vietnamese.
/// </summary>
public class GameSubSchool : MonoBehaviour
{
    [SerializeField] TMP_Text _txtEn;
    [SerializeField] TMP_Text _txtVn;

    public void InitData(string _en, string _vn)
    {
        _txtEn.text = _en;
        _txtVn.text = _vn;
    }
}
