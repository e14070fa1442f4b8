/*
 * Numbers the rounds of the current part's games and shows progress as "current/total" text, a
 * radial fill and a marker on the circle. FetchDataRound assigns sequential round indices into
 * DEFINESchool.TOTAL_ROUND and stores each index on its game or round entry. UpdateRound finds the
 * index for a game and round position, then sets DEFINESchool.CURRENT_ROUND.
 */
using System.Linq;
using MinoDorSchool;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace QuanoLio
{
	public class GameRoundSchool : MonoBehaviour
	{
		[SerializeField] private Image _slider;
		[SerializeField] private TMP_Text _num;
		[SerializeField] private RectTransform _rectPoint;
		[SerializeField] private RectTransform _rectSlider;	
		private float borderWidth = 2f;

		public void FetchDataRound()
		{
			DEFINESchool.CURRENT_ROUND = 1;
			if (APIRequest.instance.school_PartInfo == null || APIRequest.instance.school_PartInfo.data == null)
			{
				Debug.LogError("khong co config partID: " + DataManager.Instance.jalnenixKeyInt.idPart);
				gameObject.SetActive(false);
			}
			else
			{
				// A game without a round list, or with merged rounds, takes one index; otherwise
				// each round takes its own. Indices continue from TOTAL_ROUND's value. From 0,
				// games [no list, merged 3 rounds, 2 separate rounds] give 1, 2, then 3 and 4, so
				// the total is 4.
				for (int j = 0; j < APIRequest.instance.school_PartInfo.data.lstGame.Count; j++)
				{
					if (APIRequest.instance.school_PartInfo.data.lstGame[j].roundList == null)
					{
						DEFINESchool.TOTAL_ROUND++;
						APIRequest.instance.school_PartInfo.data.lstGame[j].roundIndex = DEFINESchool.TOTAL_ROUND;
					}
					else
					{
						if (APIRequest.instance.school_PartInfo.data.lstGame[j].isMergeRound)
						{
							DEFINESchool.TOTAL_ROUND++;
							APIRequest.instance.school_PartInfo.data.lstGame[j].roundIndex = DEFINESchool.TOTAL_ROUND;
						}
						else
						{
							for (int k = 0; k < APIRequest.instance.school_PartInfo.data.lstGame[j].roundList.Count; k++)
							{
								DEFINESchool.TOTAL_ROUND++;
								APIRequest.instance.school_PartInfo.data.lstGame[j].roundList[k].roundIndex = DEFINESchool.TOTAL_ROUND;
							}
						}
					}
				}
				ShowData();
			}
		}

		/// <summary>
		/// _roundId is compared with roundPosition, not roundIndex. If the game or round position
		/// is not found, the display is left unchanged.
		/// </summary>
		public void UpdateRound(int _gameId, int _roundId)
		{
			if (APIRequest.instance.school_PartInfo == null || APIRequest.instance.school_PartInfo.data == null)
				return;
			School_StepDetail school_StepDetail = APIRequest.instance.school_PartInfo.data.lstGame.FirstOrDefault(x => x.gameId == _gameId);
			if (school_StepDetail != null)
			{
				if (school_StepDetail.roundList == null)
				{
					DEFINESchool.CURRENT_ROUND = school_StepDetail.roundIndex;
					ShowData();
				}
				else if (school_StepDetail.isMergeRound)
				{
					DEFINESchool.CURRENT_ROUND = school_StepDetail.roundIndex;
					ShowData();
				}
				else if (school_StepDetail.roundList.Any(y => y.roundPosition == _roundId))
				{
					School_RoundDetail school_RoundDetail = school_StepDetail.roundList.FirstOrDefault(y => y.roundPosition == _roundId);
					if (school_RoundDetail != null)
					{
						DEFINESchool.CURRENT_ROUND = school_RoundDetail.roundIndex;
						ShowData();
					}
				}
			}
		}

		private void ShowData()
		{
			_num.text = string.Format("{0}/{1}", DEFINESchool.CURRENT_ROUND, DEFINESchool.TOTAL_ROUND);

			float value = (float)DEFINESchool.CURRENT_ROUND / DEFINESchool.TOTAL_ROUND;
			_slider.fillAmount = value;

			// The marker starts at the top and moves clockwise. Fill 0 maps to angle 90 and (0,1),
			// fill 0.25 maps to 0 and (1,0), and 2/4 maps to -90 and (0,-1). With a width of 200
			// the radius is 100 - 2 = 98, giving (0,-98).
			float angle = _slider.fillAmount * 360f;
			// Shift the angle by 90 degrees to shift the point 90 degrees counter-clockwise, or π/2 radians.
			angle -= 90f;
			// Reverse the direction so the point moves clockwise.
			angle = -angle;
			
			Vector2 _pos = new Vector2(Mathf.Cos(Mathf.Deg2Rad * angle), Mathf.Sin(Mathf.Deg2Rad * angle));
			// NOTE: 360 * Mathf.Deg2Rad = 2π
			// Radius = width of the Circle / 2
			float Radius = (_rectSlider.rect.width / 2) - borderWidth;
			_rectPoint.localPosition = (_pos * Radius);
		}
	}
}
