using UnityEngine;

namespace QuanoLio
{
    /// <summary>
    /// The lesson shown above its parts.
    /// </summary>
    public class LessonInfoSchool
    {
        public Sprite _imgLesson;
        public int _positionLesson;
        public string _nameVI;
    }

    public enum BottomMenuSchool
    {
        NONE
    }
}
