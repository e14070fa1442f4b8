/*
 * Builds a row of GameNumSchool markers, one per game, under _transParent. It turns on the
 * horizontal layout one frame later and passes the current game index to every marker so each
 * restyles itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MinoDorSchool;

namespace QuanoLio
{
    public class GameProgressSchool : MonoBehaviour
    {
        [SerializeField] private HorizontalLayoutGroup _horizon;
        [SerializeField] private GameObject _gameNumPrefab;
        [SerializeField] private Transform _transParent;
        [SerializeField] private List<GameNumSchool> _gameNumList;
        void Start()
        {
            // Start replaces the list, so InitData must run after Start or the markers it added
            // are dropped from the list.
            _gameNumList = new List<GameNumSchool>();
        }

        public void InitData(int _totalGame)
        {
            for (int i = 0; i < _totalGame; i++)
            {
                var g = Instantiate(_gameNumPrefab, _transParent).GetComponent<GameNumSchool>();
                g.InitData(i,i==_totalGame-1);
                _gameNumList.Add(g);
            }

            StartCoroutine(DelayUpdateHorizontal());
        }

        IEnumerator DelayUpdateHorizontal()
        {
            // Waits until the end of the current frame before enabling the layout group over the
            // newly created markers.
            yield return new WaitForEndOfFrame();
            _horizon.enabled = true;
        }

        public void ShowCurrentProgressGame(int _current)
        {
            for (int i = 0; i < _gameNumList.Count; i++)
            {
                // _current uses the same zero-based indices that InitData assigned.
                _gameNumList[i].ShowCurrent(_current);
            }
        }
        
    }
}
