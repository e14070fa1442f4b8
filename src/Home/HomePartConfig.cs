using System;
using UnityEngine;

namespace QuanoLio
{
    public enum PART_TYPE
    {
        None,
        Practice,
        WrapUp
    }

    /// <summary>
    /// How a roadmap part looks in each state, and its type.
    /// </summary>
    [Serializable]
    public class HomePartConfig
    {
        public Color _colorNormal;
        public Color _colorSelected;
        public Color _colorDisable;
        public Sprite _iconON;
        public Sprite _iconOFF;
        public PART_TYPE _partType;
    }
}
