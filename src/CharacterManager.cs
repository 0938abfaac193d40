using System;
using System.Collections.Generic;
using System.IO;
using Jalnetro.Characters;
using QFrame;
using UnityEngine;

/// <summary>
/// Assembles characters from their files and keeps them until ClearCharacters.
/// </summary>
public class CharacterManager : MonoSingleton<CharacterManager>
{
    private class CharacterConfig
    {
        public CharacterSex sex;
        public string body;
    }

    private readonly List<Character> _characterLst = new List<Character>();

    /// <summary>
    /// Reads the character file, loads and instantiates its body and hands the character to handleAssembleFinish.
    /// Its index, the slot it takes in a greet's Scenario, is how many characters were held when it was asked. A
    /// missing or unreadable file is logged and handleAssembleFinish is not called.
    /// </summary>
    public void AssembleCharacter(string characterJsonPath, CharacterType characterType, Action<Character> handleAssembleFinish)
    {
        CharacterConfig characterConfig = null;
        try
        {
            characterConfig = Json.ToObject<CharacterConfig>(File.ReadAllText(characterJsonPath));
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("CharacterManager::AssembleCharacter read error => {0} | {1}", characterJsonPath, e.Message);
        }

        if (characterConfig == null || string.IsNullOrEmpty(characterConfig.body))
        {
            Debug.LogErrorFormat("CharacterManager::AssembleCharacter no body => {0}", characterJsonPath);
            return;
        }

        int index = _characterLst.Count;
        string abName = characterConfig.body;

        MonoSingleton<ResourceManager>.instance.LoadAssetAsync<GameObject>(abName, QFrame.Path.GetFileName(abName, true), (bodyPrefab) =>
        {
            if (bodyPrefab == null)
            {
                Debug.LogErrorFormat("CharacterManager::AssembleCharacter load body error => {0}", abName);
                return;
            }

            GameObject bodyGo = Instantiate(bodyPrefab);
            Character character = bodyGo.AddComponent<Character>();
            character.index = index;
            character.CharacterSex = characterConfig.sex;
            character.animationPlayer = bodyGo.GetComponentInChildren<AnimationPlayer>();
            _characterLst.Add(character);

            Debug.LogFormat("CharacterManager::AssembleCharacter {0} index => {1}", bodyGo.name, index);

            handleAssembleFinish(character);
        });
    }

    public void StopCharacterAnim(Character character)
    {
        character.animationPlayer.Stop();
    }

    /// <summary>
    /// Plays the body and eye clips that the character played last again from their start.
    /// </summary>
    public void RePlayCharacterAnim(Character character)
    {
        AnimationPlayer animationPlayer = character.animationPlayer;
        animationPlayer.PlayBodyAnimation(animationPlayer.bodyClip);
        animationPlayer.PlayEyeAnimation(animationPlayer.eyeClips);
    }

    public void ClearCharacters()
    {
        foreach (Character character in _characterLst)
        {
            Destroy(character.gameObject);
        }

        _characterLst.Clear();
    }
}
