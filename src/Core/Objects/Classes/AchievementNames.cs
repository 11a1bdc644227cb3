/*
 * Lists the game's achievements as an enum and turns each one into the identifiers used by Game
 * Center and Steamworks, and into its displayed title and description. Both dictionaries are keyed
 * by the enum member's name written as a string, so a key must match the member's spelling
 * exactly. The title and description come from ink variables whose names are built from that same
 * member name. Asking for the onboarding title also sends a Unity Analytics tutorial-complete
 * event.
 */
using ArabicSupport;
using System.Collections.Generic;
using UnityEngine;
using Core.Arch.Models;

namespace Core.Objects.Classes
{
    public static class AchievementNames
    {
        /// <summary>
        /// Each member's name is also the key into both mapping dictionaries and the stem of its
        /// ink variable names, so renaming a member means renaming its dictionary keys and ink
        /// variables as well.
        /// </summary>
        public enum AchievementEum
        {
            /// <summary>
            /// OnboardingComplete has value 0 and is the only member the text methods below handle
            /// apart from the naming pattern.
            /// </summary>
            OnboardingComplete,
            ANightToRemember,//1
            ASecondNightToRemember,
            AloneInTheDark,
            AMadmanWithAGun,
            WonAGameOfChess,                  
            DitchedInBiasca,
            CattleEscape,
            ABlessing,
            ALonelyGoatherd,
            HumanWarmth,
            CrashAndBurn,
            TightDriving,
            YouWontShoot,
            DrinkingWithTheEnemy,
            PoliceRescue,
            PuttingTheBootIn,
            QueenMove,
            ArmyUniform,
            BreakingOutUnaided,
            MeetWolff,
            MeetLuisa,
            MeetVercoli,
            MeetSchweiger,
            TheFinalFall,   
            GotTheGun, 
            UnderTheRadar, 
            IsThatYouSmith, 
            TellMeAll, 
            LearnLuisasSecret, 
            AManOfCharacter, 
            InYouGo, 
            FemmeFatale, 
            StopShootingAtMe, 
            Saboteur,
            PetTheDog,
            MissionAccomplished,    
            ThePeoplesTriumph,  
            MeetFischer,
            LeftToTheWolves,
            IronMaiden,
            SheFollows,
            FeelingLucky,
            MoneyBackGuarantee,
            TheElusiveShadow,
            AWomanOfTheWorld,
            ABlisteringPerformance,
            TheOldSwitcheroo,
            TheCommonCold,

            /// <summary>
            /// Count is not an achievement. It comes after the last real member, so its value
            /// equals the number of achievements before it (49) and can size arrays or bound loops
            /// over them.
            /// </summary>
            Count
        }

        /// <summary>
        /// Maps each enum member name to its Game Center achievement identifier. The onboarding
        /// entry carries an extra suffix; every other identifier is the member name prefixed with
        /// "grp.".
        /// </summary>
        public static readonly Dictionary<string, string> GameCenterMapping = new Dictionary<string, string>()
        {
            { "OnboardingComplete", "grp.OnboardingComplete.arcadeFTUX" },
            //Legacy Achievements
            { "ANightToRemember", "grp.ANightToRemember" },
            { "ASecondNightToRemember", "grp.ASecondNightToRemember" },
            { "AloneInTheDark", "grp.AloneInTheDark" },
            { "AMadmanWithAGun", "grp.AMadmanWithAGun" },
            { "WonAGameOfChess", "grp.WonAGameOfChess" },
            { "DitchedInBiasca", "grp.DitchedInBiasca" },
            { "CattleEscape", "grp.CattleEscape" },
            { "ABlessing", "grp.ABlessing" },
            { "ALonelyGoatherd", "grp.ALonelyGoatherd" },
            { "HumanWarmth", "grp.HumanWarmth" },
            { "CrashAndBurn", "grp.CrashAndBurn" },
            { "TightDriving", "grp.TightDriving" },
            { "YouWontShoot", "grp.YouWontShoot" },
            { "DrinkingWithTheEnemy", "grp.DrinkingWithTheEnemy" },
            { "PoliceRescue", "grp.PoliceRescue" },
            { "PuttingTheBootIn", "grp.PuttingTheBootIn" },
            { "QueenMove", "grp.QueenMove" },
            { "ArmyUniform", "grp.ArmyUniform" },
            { "BreakingOutUnaided", "grp.BreakingOutUnaided" },
            { "MeetWolff", "grp.MeetWolff" },
            { "MeetLuisa", "grp.MeetLuisa" },
            { "MeetVercoli", "grp.MeetVercoli" },
            { "MeetSchweiger", "grp.MeetSchweiger" },
            { "TheFinalFall", "grp.TheFinalFall" },
            { "GotTheGun", "grp.GotTheGun" },
            { "UnderTheRadar", "grp.UnderTheRadar" },
            { "IsThatYouSmith", "grp.IsThatYouSmith" },
            { "TellMeAll", "grp.TellMeAll" },
            { "LearnLuisasSecret", "grp.LearnLuisasSecret" },
            { "AManOfCharacter", "grp.AManOfCharacter" },
            { "InYouGo", "grp.InYouGo" },
            { "FemmeFatale", "grp.FemmeFatale" },
            { "StopShootingAtMe", "grp.StopShootingAtMe" },
            { "Saboteur", "grp.Saboteur" },
            { "PetTheDog", "grp.PetTheDog" },
            { "MissionAccomplished", "grp.MissionAccomplished" },
            { "ThePeoplesTriumph", "grp.ThePeoplesTriumph" },
            { "MeetFischer", "grp.MeetFischer" },
            //New achievements for launch
            { "LeftToTheWolves", "grp.LeftToTheWolves" },                                   
            { "IronMaiden", "grp.IronMaiden" },
            { "SheFollows", "grp.SheFollows" },
            { "FeelingLucky", "grp.FeelingLucky" },
            { "MoneyBackGuarantee", "grp.MoneyBackGuarantee" },
            { "TheElusiveShadow", "grp.TheElusiveShadow" },
            { "AWomanOfTheWorld", "grp.AWomanOfTheWorld" },
            { "ABlisteringPerformance", "grp.ABlisteringPerformance" },
            { "TheOldSwitcheroo", "grp.TheOldSwitcheroo" },
            { "TheCommonCold", "grp.TheCommonCold" },
        };

        /// <summary>
        /// Uses the same keys as the Game Center map, but for Steamworks: each value is "ACH_"
        /// followed by the member name.
        /// </summary>
        public static readonly Dictionary<string, string> SteamworksMapping = new Dictionary<string, string>()
        {
            { "OnboardingComplete", "ACH_OnboardingComplete" },
            { "ANightToRemember", "ACH_ANightToRemember" },
            { "ASecondNightToRemember", "ACH_ASecondNightToRemember" },
            { "AloneInTheDark", "ACH_AloneInTheDark" },
            { "AMadmanWithAGun", "ACH_AMadmanWithAGun" },
            { "WonAGameOfChess", "ACH_WonAGameOfChess" },
            { "DitchedInBiasca", "ACH_DitchedInBiasca" },
            { "CattleEscape", "ACH_CattleEscape" },
            { "ABlessing", "ACH_ABlessing" },
            { "ALonelyGoatherd", "ACH_ALonelyGoatherd" },
            { "HumanWarmth", "ACH_HumanWarmth" },
            { "CrashAndBurn", "ACH_CrashAndBurn" },
            { "TightDriving", "ACH_TightDriving" },
            { "YouWontShoot", "ACH_YouWontShoot" },
            { "DrinkingWithTheEnemy", "ACH_DrinkingWithTheEnemy" },
            { "PoliceRescue", "ACH_PoliceRescue" },
            { "PuttingTheBootIn", "ACH_PuttingTheBootIn" },
            { "QueenMove", "ACH_QueenMove" },
            { "ArmyUniform", "ACH_ArmyUniform" },
            { "BreakingOutUnaided", "ACH_BreakingOutUnaided" },
            { "MeetWolff", "ACH_MeetWolff" },
            { "MeetLuisa", "ACH_MeetLuisa" },
            { "MeetVercoli", "ACH_MeetVercoli" },
            { "MeetSchweiger", "ACH_MeetSchweiger" },
            { "TheFinalFall", "ACH_TheFinalFall" },
            { "GotTheGun", "ACH_GotTheGun" },
            { "UnderTheRadar", "ACH_UnderTheRadar" },
            { "IsThatYouSmith", "ACH_IsThatYouSmith" },
            { "TellMeAll", "ACH_TellMeAll" },
            { "LearnLuisasSecret", "ACH_LearnLuisasSecret" },
            { "AManOfCharacter", "ACH_AManOfCharacter" },
            { "InYouGo", "ACH_InYouGo" },
            { "FemmeFatale", "ACH_FemmeFatale" },
            { "StopShootingAtMe", "ACH_StopShootingAtMe" },
            { "Saboteur", "ACH_Saboteur" },
            { "PetTheDog", "ACH_PetTheDog" },
            { "MissionAccomplished", "ACH_MissionAccomplished" },
            { "ThePeoplesTriumph", "ACH_ThePeoplesTriumph" },
            { "MeetFischer", "ACH_MeetFischer" },
            { "LeftToTheWolves", "ACH_LeftToTheWolves" },
            { "IronMaiden", "ACH_IronMaiden" },
            { "SheFollows", "ACH_SheFollows" },
            { "FeelingLucky", "ACH_FeelingLucky" },
            { "MoneyBackGuarantee", "ACH_MoneyBackGuarantee" },
            { "TheElusiveShadow", "ACH_TheElusiveShadow" },
            { "AWomanOfTheWorld", "ACH_AWomanOfTheWorld" },
            { "ABlisteringPerformance", "ACH_ABlisteringPerformance" },
            { "TheOldSwitcheroo", "ACH_TheOldSwitcheroo" },
            { "TheCommonCold", "ACH_TheCommonCold" },
        };

        /// <summary>
        /// Returns the achievement's display title by reading an ink string variable named after
        /// the member with "Stamp" appended. For example, CattleEscape reads CattleEscapeStamp.
        /// </summary>
        public static string GetAchievementText(AchievementEum achievement)
        {
            // Onboarding breaks the naming pattern because its title lives in Onboarding2. This
            // branch also sends the analytics tutorial-complete event every time the title is
            // requested, so fetching the title only to show it still logs the event.
            if(achievement == AchievementEum.OnboardingComplete)
            {
                UnityEngine.Analytics.AnalyticsEvent.TutorialComplete("OnboardingComplete");
                return DataModel.Instance.GetInkVar<string>($"Onboarding2");
            }

            return DataModel.Instance.GetInkVar<string>($"{achievement.ToString()}Stamp");
        }

        /// <summary>
        /// Uses the same lookup as GetAchievementText with a "Desc" prefix, so CattleEscape reads
        /// DescCattleEscapeStamp. No analytics event is sent here.
        /// </summary>
        public static string GetAchievementDescription(AchievementEum achievement)
        {
            // Onboarding reads DescOnboarding2 instead of following the Desc...Stamp pattern.
            if (achievement == AchievementEum.OnboardingComplete)
            {
                return DataModel.Instance.GetInkVar<string>($"DescOnboarding2");
            }

            return DataModel.Instance.GetInkVar<string>($"Desc{achievement.ToString()}Stamp");
        }
    }
}
