using System;
using Core.Arch;
using UnityEngine;
using Core.Objects.Classes;

namespace Core.Objects.Scripts
{
    public static class CreditsInkStrings
    {
        /// <summary>
        /// The value "Credits" is also used by MenuInkStrings.Credits.
        /// </summary>
        public const string CreditsTitle = "Credits";
        public const string GameDirection = "GameDirection";
        /// <summary>
        /// Holds the same value as GameDirection, "GameDirection", so the two constants are
        /// interchangeable wherever the string is compared.
        /// </summary>
        public const string CreativeDirection = "GameDirection";
        public const string TechnicalDirection = "TechnicalDirection";
        public const string LeadWriter = "LeadWriter";
        public const string Writer = "Writer";
        public const string EditingAndWriting = "EditingAndWriting";
        public const string AdditionalWriting = "AdditionalWriting";
        public const string WritingAndDesigner = "WritingAndDesigner";
        public const string WriterAndEditor = "WriterAndEditor";
        public const string Programming = "Programming";
        public const string Art = "Art";
        public const string ArtAndMarketing = "ArtAndMarketing";
        public const string Animation = "Animation";
        public const string Production = "Production";
        public const string QualityAssurance = "QualityAssurance";
        public const string SoundAndMusic = "SoundAndMusic";
        public const string AdditionalSound = "AdditionalSound";
        public const string MusicCredits = "MusicCredits";
        public const string SoundDesign = "SoundDesign";
        public const string BroughtToYouBy = "BroughtToYouBy";
        public const string TranslationBy = "TranslationBy";
        public const string Marketing = "Marketing";
        public const string AnimatedLogo = "AnimatedLogo";
        public const string Unity = "Unity";
        public const string Engines = "Engines";
        public const string WithThanks = "WithThanks";
        public const string WithSpecialThanks = "WithSpecialThanks";
        public const string Advisor = "Advisor";
        public const string Magi = "Magi";
        public const string Copyright = "Copyright";
        public const string Endorsement = "Endorsement";
        public const string Fictitious = "Fictitious";
        public const string Diversity = "Diversity";
        public const string Union = "Union";
    }
}
