using System;
using System.Collections.Generic;
using Jalnetro.Characters;
using QFrame;
using UnityEngine;

namespace MyHome
{
    /// <summary>
    /// On the photo-booth prefab: places the home's entities and its characters.
    /// </summary>
    public class MyHomeComponent : MonoBehaviour
    {
        /// <summary>
        /// Shape of the home JSON; other.json uses character alone.
        /// </summary>
        private class MyHomeConfig
        {
            public string character;
            public List<MyHomeEntityConfig> entities;
        }

        private class MyHomeEntityConfig
        {
            public string bundle;
            public Vector3 position;
        }

        private string _characterJsonPath;

        /// <summary>
        /// Instantiates each entity under the home at its position and keeps the character's path for InitCharacters.
        /// </summary>
        public void AssetmbleHome(string homeJson)
        {
            MyHomeConfig homeConfig = ParseConfig(homeJson);
            if (homeConfig == null)
            {
                return;
            }

            _characterJsonPath = homeConfig.character;

            foreach (MyHomeEntityConfig entity in homeConfig.entities ?? new List<MyHomeEntityConfig>())
            {
                GameObject entityPrefab = MonoSingleton<ResourceManager>.instance.LoadAsset<GameObject>(entity.bundle, QFrame.Path.GetFileName(entity.bundle, true));
                if (entityPrefab == null)
                {
                    continue;
                }

                GameObject entityGo = Instantiate(entityPrefab, transform);
                entityGo.transform.localPosition = entity.position;
                MyHomeEntityManager.Instance.Add(entityGo);

                Debug.LogFormat("MyHomeComponent::AssetmbleHome {0} at {1}", entityGo.name, entity.position);
            }
        }

        /// <summary>
        /// Assembles my character under CharacterRoot, then the one that otherJson names under OtherCharacterRoot,
        /// which is handed to the PlayMyHomeGreetinig beside this. handleInitFinish runs once both are done.
        /// </summary>
        public void InitCharacters(string otherJson, Action handleInitFinish)
        {
            AssembleCharacter(_characterJsonPath, "CharacterRoot", (myCharacter) =>
            {
                MyHomeConfig otherConfig = string.IsNullOrEmpty(otherJson) ? null : ParseConfig(otherJson);

                AssembleCharacter(otherConfig == null ? null : otherConfig.character, "OtherCharacterRoot", (otherCharacter) =>
                {
                    if (otherCharacter != null)
                    {
                        GetComponent<PlayMyHomeGreetinig>().SetFriendCharacter(otherCharacter);
                    }

                    handleInitFinish();
                });
            });
        }

        /// <summary>
        /// With no path, handleAssembleFinish gets null at once.
        /// </summary>
        private void AssembleCharacter(string characterJsonPath, string rootPath, Action<Character> handleAssembleFinish)
        {
            if (string.IsNullOrEmpty(characterJsonPath))
            {
                handleAssembleFinish(null);
                return;
            }

            MonoSingleton<CharacterManager>.instance.AssembleCharacter(characterJsonPath, CharacterType.Salsa, (character) =>
            {
                character.transform.SetParent(transform.Find(rootPath));
                character.transform.localPosition = Vector3.zero;
                handleAssembleFinish(character);
            });
        }

        private static MyHomeConfig ParseConfig(string json)
        {
            try
            {
                return Json.ToObject<MyHomeConfig>(json);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("MyHomeComponent::ParseConfig parse json error => {0}", e.Message);
                return null;
            }
        }
    }
}
