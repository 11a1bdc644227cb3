/*
 * Holds one piece of text with its sprite, a played flag and an audio clip hidden from the
 * inspector. The constructor sets only the text and sprite.
 */
using UnityEngine;

namespace Core.Objects.Classes
{
    [System.Serializable]
    public class Branch
    {
        [Multiline]
        public string Text;
        public Sprite RelatedSprite;
        
        public bool WasPlayed;

        [HideInInspector]
        public AudioClip Clip;

        public Branch(string text, Sprite sprite)
        {
            this.Text = text;
            this.RelatedSprite = sprite;
        }
    }
}
