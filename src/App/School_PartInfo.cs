using System;
using System.Collections.Generic;

namespace MinoDorSchool
{
    /// <summary>
    /// The current part's steps (games) with their rounds, subtitles, guide audio and stickers.
    /// </summary>
    [Serializable]
    public class School_PartInfo
    {
        public School_PartData data;
    }

    [Serializable]
    public class School_PartData
    {
        public List<School_StepDetail> lstGame;
    }

    [Serializable]
    public class School_StepDetail
    {
        public int gameId;
        public int roundIndex;
        public bool isMergeRound;
        public bool isUsingVolumeDefault;
        /// <summary>
        /// The step's Vietnamese intro, played before the game starts.
        /// </summary>
        public string audioIntroVn;
        public List<School_RoundDetail> roundList;
    }

    [Serializable]
    public class School_RoundDetail
    {
        /// <summary>
        /// The round's place in its step, from 1.
        /// </summary>
        public int roundPosition;
        public int roundIndex;
        public string subEn;
        public string subVn;
        public string audioEn;
        public string audioVn;
        public string sticker;
    }
}
