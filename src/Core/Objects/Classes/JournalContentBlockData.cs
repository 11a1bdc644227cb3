using System;
using UnityEngine;
using Core.Arch.Models;
using Core.Arch.Enums;

namespace Core.Objects.Classes
{
    /// <summary>
    /// One layout block of a journal page; the later fields are worked out during layout.
    /// </summary>
    [Serializable]
    public class JournalContentBlockData
    {
        public enum JournalContentBlockTypes
        {
            text,
            textWithImageRight,
            textWithImageLeft,
            image,
            imagePortrait,
            Header,
            AchievementList,
            AchievementItem,
            pageBreak
        }

        public JournalContentBlockTypes blockType;
        public string text = "";
        public string imageSrc = "";
        
        ///<summary>
        /// If image height is not specified the width will be set to the full with of the journal.
        /// If image height is -1 the image height will be scaled to ensure the whole image is onscreen
        /// Otherwise it will take on a fixed height.
        ///</summary>
        public float imageHeight = -1;
        
        ///<summary>
        /// x = left, y = up, z = right, w = down
        ///</summary>
        public Vector4 margins = Vector4.zero;

        
        ///<summary>
        /// Which page does the item start on
        ///</summary>
        public bool leftPage = true; //False is right page.

        [FullSerializer.fsIgnore]
        public Sprite image;
      

        public bool revealed = false;
        public bool calculatedHeight = false;

        public float height;

        public float pageY;

        public int spaceBelowRequired;

        /// <summary>
        /// text holds a comma-separated list of Ink variable names; their values are joined
        /// together and wrapped in the Journal style.
        /// </summary>
        internal string GetFormattedText()
        {
            var splitText = text.Split(new char[]{','});
            string crunchedText = "";

            foreach(var element in splitText)
            {
                crunchedText += DataModel.Instance.GetInkVar<string>(element, false);
            }

			if (DataModel.Instance.Language.ArabicSupport)
			{
				// Text is reshaped for Arabic only after joining, so the whole string is fixed at
				// once.
				crunchedText = ArabicSupport.ArabicFixer.Fix(crunchedText);
			}
			return string.Format("{0}{1}{2}", "<style=\"Journal\">", crunchedText, "</style>");
		}
    }
}
