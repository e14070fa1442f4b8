/*
 * On Start, parses the current time from the server config through Define.ConvertStringtoDateTime.
 * It then writes that date's weekday in Vietnamese into _txtTime, so the device clock is not used.
 */
using System;
using UnityEngine;
using TMPro;

namespace QuanoLio
{
    public class HomeTodaySchool : MonoBehaviour
    {
        [SerializeField] TMP_Text _txtTime;

        private DateTime _dt;

        private void Start()
        {
            ShowData();
        }
        private void ShowData()
        {
            _dt = Define.ConvertStringtoDateTime(APIRequest.instance.dataConfig.data.current_time);

            // When the text reference is unassigned, the date is still parsed but nothing is
            // displayed.
            if (_txtTime)
            {
                _txtTime.text = getDaysOfWeek();
            }
        }

        /// <summary>
        /// The seven cases cover every DayOfWeek value. Sunday maps to "Chủ Nhật", and Monday to
        /// Saturday map to "Thứ Hai" through "Thứ Bảy".
        /// </summary>
        private string getDaysOfWeek()
        {
            string _result = string.Empty;

            switch (_dt.DayOfWeek)
            {
                case DayOfWeek.Sunday:
                    _result = "Chủ Nhật";
                    break;
                case DayOfWeek.Monday:
                    _result = "Thứ Hai";
                    break;
                case DayOfWeek.Tuesday:
                    _result = "Thứ Ba";
                    break;
                case DayOfWeek.Wednesday:
                    _result = "Thứ Tư";
                    break;
                case DayOfWeek.Thursday:
                    _result = "Thứ Năm";
                    break;
                case DayOfWeek.Friday:
                    _result = "Thứ Sáu";
                    break;
                case DayOfWeek.Saturday:
                    _result = "Thứ Bảy";
                    break;

            }

            return _result;
        }
    }
}
