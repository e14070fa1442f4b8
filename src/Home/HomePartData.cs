using System;

namespace QuanoLio
{
    /// <summary>
    /// One part of the lesson roadmap, as the home screen knows it.
    /// </summary>
    [Serializable]
    public class HomePartData
    {
        public string _name;
        public int _idPart;
        public int _idLesson;
        public int _idUnit;
        public int _idPartInList;
        public string _partCode;
        public int _scorePart;
        public bool _isCurrentActive;
        public bool _isPartJalnenixCall;
        public bool _isPartFinal;
        public bool _isPartRepot;
        public bool _isCompletePart;
    }
}
