/*
 * Plays a music clip only the first time a location and choice pair comes up. The pair is looked
 * up in a serialized mapping, and each entry that has been played is remembered.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Managers;
using Core.ScriptableObjects.MusicStringMapping;
using UnityEngine;

namespace Core.Objects.Scripts
{
    public class MusicSting
    {
        public string LocationName;
        public string ChoiceName;
        public AudioClip AudioClip;
    }
    
    public class MusicStingPlaying : MonoBehaviour
    {
        [SerializeField] private MusicStingMapping _mapping;
        
        private List<MusicSting> _alreadyPlayed = new List<MusicSting>();
        
        public void PlaySting(string locationName, string choicePath)
        {
            // choicePath needs at least one '.', because only its second segment is matched:
            // "intro.door.open" matches ChoiceName "door".
            string[] choiceStrings = choicePath.Split('.');
            
            if (!_mapping.MusicStings.Any(m => m.LocationName == locationName && m.ChoiceName == choiceStrings[1]))
            {
                return;
            }
            
            // If the mapping has duplicate pairs, only the first one can ever be found.
            var thisSting = _mapping.MusicStings.First(sting => sting.LocationName == locationName && sting.ChoiceName == choiceStrings[1]);
            
            // MusicSting does not override equality, so this is a reference check: each entry
            // plays at most once per component. An entry with no clip is still recorded, so its
            // log appears once.
            if(_alreadyPlayed.Contains(thisSting))
            {
                return;
            }
            
            _alreadyPlayed.Add(thisSting);
            Play(thisSting);
        }
        
        private void Play(MusicSting musicSting)
        {
            if(musicSting.AudioClip != null)
            {
                Singleton<AudioManager>.Instance.PlayClipOnSource(AudioSourceType.Music, musicSting.AudioClip);
            }
            else
            {
                Debug.Log("Missing music sting clip for: " + musicSting.LocationName + " & " + musicSting.ChoiceName);
            }
        }
    }
}
