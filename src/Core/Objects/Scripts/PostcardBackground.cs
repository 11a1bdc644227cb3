/*
 * On Awake, instantiates the addressable whose key is the base name plus the current story type,
 * under _postcard. Once it has loaded, it becomes the first sibling so it draws behind the
 * postcard's other children.
 */
using Core.Arch;
using Core.Arch.Models;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Core.Objects.Scripts
{
    public class PostcardBackground : MonoBehaviour
    {
        [SerializeField] private Transform _postcard;
        
        private const string _prefabNameBase = "PostcardBackground"; //add suffix based on GameStoryType (e.g. A, B, C etc.)
        private async void Awake()
        {
            var asset = _prefabNameBase + Singleton<DataModel>.Instance.CurrentGameStoryType;
            var handle = Addressables.InstantiateAsync(asset,_postcard, false, true);
            
            await handle.Task;
            handle.Result.transform.SetAsFirstSibling();
        }
    }
}
