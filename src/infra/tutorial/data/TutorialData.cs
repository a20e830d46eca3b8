/*
 * Serializable tutorial record holding an identifier, two flags and an array of bubble popup
 * pages.
 */
using com.evnetec.infra.ui.bubble;
using System;
using UnityEngine;

namespace com.evnetec.infra.tutorial.data
{
    [Serializable]
    public class TutorialData
    {
        public string ID;

        public bool Fixed;

        /// <summary>
        /// New instances start enabled unless serialized data sets otherwise.
        /// </summary>
        public bool Enabled= true;

        public BubblePopupData[] Pages;
    }
}
