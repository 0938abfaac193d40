/*
 * Replays friend greetings on a single character. The greeting list is read as JSON from
 * HomeNative. Each PlayNextGreet call reloads that list, picks the next item in rotation, and
 * stops whatever is playing. It then loads a prop effect whose path is derived from the animation
 * path, then the animation bundle, then a wav clip. Once the clip arrives, the animation restarts
 * together with Salsa3D lip sync, and the effect is shown. SetFriendCharacter must run before a
 * greeting plays, because it creates the Salsa3D and sync components that the replay uses. When
 * the body animation ends, PlayGreetFinish stops audio and hides the effect. The effect object is
 * cached and reused while the animation path stays the same.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CrazyMinnow.SALSA;
using CrazyMinnow.SALSA.Sync;
using UnityEngine;
using FriendGreet;
using Jalnetro.Characters;
using Jalnetro.Resources;
using QFrame;

/// <summary>
/// 回放播放互动
/// 2021年3月6日 增加音频
/// </summary>
public class PlayMyHomeGreetinig : MonoBehaviour
{
    private FriendGreetView _friendGreetView;
    /// <summary>
    /// Parent transform for the instantiated greeting effect, which is placed at its local origin.
    /// </summary>
    public Transform _characterRootTf;

    /// <summary>
    /// SetFriendCharacter only fills this when it is still null, so the first character assigned
    /// stays in use.
    /// </summary>
    public Character _friendCharacter;

    /// <summary>
    /// Supplies the LoadAudioClip coroutine used to fetch greeting audio.
    /// </summary>
    public MicroPhoneManager _microPhoneManager;

    /// <summary>
    /// Replaced on every successful InitData; a failed parse returns early and keeps the previous
    /// list.
    /// </summary>
    private List<FriendGreetItem> _friendGreetItemLst;

    /// <summary>
    /// Post-incremented in PlayNextGreet and taken modulo the list count, so greetings cycle in
    /// order.
    /// </summary>
    private int _curGreetIndex = 0;//当前播放互动计数

    public int _greetCount = 0;

    /// <summary>
    /// Built only once, keyed by greeting id with every value false. Dictionary.Add throws if two
    /// items share an id.
    /// </summary>
    private Dictionary<string, bool> _checkGreetDic;

    private Salsa3D _salsa3D;
    /// <summary>
    /// Enabled only while a greeting clip is playing; StopGreetingAudio and CloseMouthIsOpen turn
    /// it off.
    /// </summary>
    public CM_SalsaSync _salsaSync;

    //2021年3月6日 增加音频
    public MyHomeRePlayCam _myHomeRePlayCam;

    //2021年3月30日 回放互动增加粒子特效
    private GameObject _greetingEffectGo;
    /// <summary>
    /// Its playAutomatically is switched off after loading, so the effect plays only when it is
    /// explicitly restarted.
    /// </summary>
    private Animation _greetingEffectAnim;


    //保存录音路径
    private string _recordAudioSavePath;

    //保存模型动作
    private string _curCharacterAnimPath;
    //保存播放音频
    private string _curCharacterAudioPath;

    //记录上一次动画路径，对比是否为同一条动画
    private string _lastCharacterAnimPath = string.Empty;

    void Start()
    {
        // The rotation always restarts at the first greeting when the component starts.
        _curGreetIndex = 0;

        InitData();
    }

    /// <summary>
    /// 初始化 friendGreet Config Dic等数据
    /// </summary>
    public void InitData()
    {

        string friendGreetJsonStr = HomeNative._unityGetFriendGreetJson();
        Debug.LogFormat("PlayMyHomeGreetinig::InitData friendGreetJsonStr => {0}", friendGreetJsonStr);

        // Empty or null JSON yields an empty list, which makes PlayNextGreet fall back to the
        // default idle animation.
        if (string.IsNullOrEmpty(friendGreetJsonStr))
        {
            Debug.LogErrorFormat("PlayMyHomeGreetinig::InitData greetJsonStr is null");
            _friendGreetItemLst = new List<FriendGreetItem>();
        }
        else
        {
            FriendGreetConfig friendGreetConfig = null;
            try
            {
                friendGreetConfig = Json.ToObject<FriendGreetConfig>(friendGreetJsonStr);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("PlayMyHomeGreetinig::InitData parse json error => {0}", e.ToString());
            }

            // A parse exception is only logged, so it ends here and leaves the earlier list (null
            // on the first call) in place.
            if (friendGreetConfig == null)
            {
                Debug.LogErrorFormat("PlayMyHomeGreetinig::InitData friendGreetConfig is null");
                return;
            }


            _friendGreetItemLst = friendGreetConfig.friendGreetItemLst;
            if (_friendGreetItemLst == null)
            {
                Debug.LogErrorFormat("PlayMyHomeGreetinig::InitData json prase error");
                return;
            }

            _greetCount = _friendGreetItemLst.Count;

            // Later calls do not rebuild the dictionary, so ids added to the JSON after the first
            // successful parse are not entered.
            if (_checkGreetDic == null)
            {
                _checkGreetDic = new Dictionary<string, bool>(_greetCount);
                for (int i = 0; i < _greetCount; ++i)
                {
                    _checkGreetDic.Add(_friendGreetItemLst[i].id, false);
                }
            }
        }


    }

    /// <summary>
    /// 加载动画，并播放
    /// </summary>
    /// <param name="animPath">动画路径</param>
    private void LoadAndPlayGreet(string animPath, string audioPath = "", Action<AudioClip> handleCallBack = null)
    {
        if (string.IsNullOrEmpty(animPath))
        {
            Debug.LogError("FriendGreetComponent::LoadAndPlayGreet param animPath is null");
            return;
        }

        Debug.LogFormat("FriendGreetComponent::LoadAndPlayGreet animPath => {0} | audioPath => {1}", animPath,
            audioPath);

        // Must be set before the effect loads, because LoadAndPlayGreetingEffect derives the prop
        // path from this field.
        _curCharacterAnimPath = animPath;

        // The effect is prepared first, and the animation and audio load starts only from its
        // callback. Each failure path in the effect loader still invokes the callback.
        LoadAndPlayGreetingEffect(() =>
        {
            StartCoroutine(ReplayGreeting(animPath, audioPath, handleCallBack));
        });
    }


    private IEnumerator ReplayGreeting(string animPath, string audioPath = "",
        Action<AudioClip> handleCallBack = null)
    {
        yield return null;

        LoadGreetAnim(animPath, ret =>
        {
            // LoadGreetAnim has already started the body and eye clips. They are stopped and the
            // effect hidden here, then replayed once the audio arrives, so motion, sound and lip
            // sync begin together. If the audio path is empty, is not wav, or the clip fails to
            // load, the inner callback never runs, and the replay, lip sync and effect are not
            // restarted.
            if (ret)
            {
                //停止动作播放并隐藏粒子动画
                MonoSingleton<CharacterManager>.instance.StopCharacterAnim(_friendCharacter);

                HideAndStopGreetingEffect();

                LoadGreetAudio(audioPath, audioClip =>
                {
                    audioClip.name = "greeting";
                    if (_myHomeRePlayCam)
                    {
                        _myHomeRePlayCam.audioSource.clip = audioClip;
                    }

                    // The clip is handed to Salsa3D and stopped first; Play is called only after
                    // the animation replays.
                    _salsa3D.SetAudioClip(audioClip);
                    _salsa3D.Stop();
                    //播放动作
                    MonoSingleton<CharacterManager>.instance.RePlayCharacterAnim(_friendCharacter);

                    // Called with the same path as the earlier effect load, so a cached effect
                    // takes the reuse branch and is shown and restarted from its start.
                    LoadAndPlayGreetingEffect();

                    _salsa3D.Play();
                    _salsaSync.enabled = true;
                });
            }
        });
    }


    /// <summary>
    /// 加载动画并播放
    /// </summary>
    /// <param name="animPath"></param>
    /// <param name="handleLoadAnimFinish">回调函数</param>
    private void LoadGreetAnim(string animPath, Action<bool> handleLoadAnimFinish = null)
    {
        if (string.IsNullOrEmpty(animPath))
        {
            Debug.LogError("FriendGreetComponent::LoadGreetAnim param is error");
            return;
        }

        // Used as the asset name inside the bundle at animPath.
        var assetName = QFrame.Path.GetFileName(animPath, true);

        MonoSingleton<ResourceManager>.instance.LoadAssetAsync<GameObject>(animPath, assetName,
            (asset) =>
            {
                if (asset != null)
                {
                    Scenario scenario = asset.GetComponent<Scenario>();

                    if (scenario == null)
                    {
                        Debug.LogErrorFormat("bundle  the script PlayGreeting is null  => {0}", animPath);
                        handleLoadAnimFinish?.Invoke(false);
                        return;
                    }


                    // The character's index selects its own entry in the scenario; for example,
                    // index 1 plays animations[1].bodyClip and its eye clips.
                    int index = _friendCharacter.index;
                    AnimationClip bodyClip = scenario.animations[index].bodyClip;
                    AnimationClip[] eyeClip = scenario.animations[index].eyeAnimations;


                    QAnimation qanim =
                        _friendCharacter.animationPlayer.gameObject.GetOrAddComponent<QAnimation>();
                    if (qanim != null)
                    {
                        // Reassigned on every load, so the end of the body clip always calls this
                        // component's handler and finishes the greeting.
                        qanim.OnAnimationEnd = OnCharacterAnimationEnd;
                        qanim.SetAnimEvent(bodyClip);
                    }

                    _friendCharacter.animationPlayer.PlayBodyAnimation(bodyClip);
                    _friendCharacter.animationPlayer.PlayEyeAnimation(eyeClip);

                    // Reported only after both clips have started; a missing Scenario or a null
                    // asset reports false instead.
                    handleLoadAnimFinish?.Invoke(true);
                }
                else
                {
                    handleLoadAnimFinish?.Invoke(false);
                    Debug.LogErrorFormat("PlayGreeting load bundle is error  => {0}", animPath);
                }
            });
    }

    /// <summary>
    /// 加载音频
    /// </summary>
    /// <param name="audioPath"></param>
    /// <param name="handleLoadAudioFinish"></param>
    private void LoadGreetAudio(string audioPath, Action<AudioClip> handleLoadAudioFinish = null)
    {
        if (string.IsNullOrEmpty(audioPath))
        {
            Debug.LogError("FriendGreetComponent::LoadGreetAudio param is error");
            return;
        }
        
        // The extension must contain "wav": for example, ".wav" passes, while ".mp3" returns here
        // without invoking the callback.
        if (System.IO.Path.GetExtension(audioPath).Contains("wav") == false)
        {
            Debug.LogError("FriendGreetComponent::LoadGreetAudio load file Extension is wav");
            return;
        }

        audioPath = QFrame.Path.GetRemotePath(audioPath);

        // A null clip is logged and the callback is skipped, so nothing downstream runs.
        StartCoroutine(_microPhoneManager.LoadAudioClip(audioPath, (audioClip) =>
        {
            if (audioClip == null)
            {
                Debug.LogError("FriendGreetComponent::LoadGreetAudio load audio error");
                return;
            }

            handleLoadAudioFinish?.Invoke(audioClip);
        }));
    }


    /// <summary>
    /// The clip name is ignored; any animation end reported by QAnimation finishes the greeting.
    /// </summary>
    private void OnCharacterAnimationEnd(string clipName)
    {
        PlayGreetFinish();
    }

    //重新播放当前动画以及互动内容
    void RePlayAnimAndGreeting()
    {
        if (_friendCharacter == null)
        {
            return;
        }

        // The character's animation is stopped before being replayed, so it restarts from the
        // beginning; a null character returns without effect.
        MonoSingleton<CharacterManager>.instance.StopCharacterAnim(_friendCharacter);

        MonoSingleton<CharacterManager>.instance.RePlayCharacterAnim(_friendCharacter);
    }


    /// <summary>
    /// Salsa3D and CM_SalsaSync are added to the animation player's object only once. The sync
    /// starts disabled until a clip plays.
    /// </summary>
    public void SetFriendCharacter(Character character)
    {
        if (_friendCharacter == null)
        {
            _friendCharacter = character;
            if (_salsa3D == null)
            {
                _salsa3D = _friendCharacter.animationPlayer.gameObject.GetOrAddComponent<Salsa3D>();
                _salsaSync = _friendCharacter.animationPlayer.gameObject.GetOrAddComponent<CM_SalsaSync>();
                _salsaSync.enabled = false;
            }
        }
    }

    public IEnumerator PlayNextGreeting()
    {
        // Waits 0.1 seconds before starting the next greeting.
        yield return new WaitForSeconds(0.1f);

        PlayNextGreet();
    }


    public void PlayNextGreet()
    {
        // The JSON is re-read on every call, so list changes from HomeNative apply on the next
        // greeting.
        InitData();

        if (_friendGreetItemLst == null || _friendGreetItemLst.Count <= 0)
        {
            // With no greetings, the player's coroutines are stopped and the no-greeting animation
            // plays; its callback then starts the default breath animation.
            _friendCharacter.animationPlayer.StopAllCoroutines();
            _friendCharacter.animationPlayer.PlayDefaultNoGreetingAnim((clipName) =>
            {
                _friendCharacter.animationPlayer.StartCoroutine(
                    _friendCharacter.animationPlayer.PlayDefalutWithClipName("PlayDefaultBreathAnim"));
            });
            return;
        }

        // 在首页播放
        if (MonoSingleton<Home>.instance.mMyEditNow)
        {
            PlayGreetFinish();
        }

        //播放前停止所有状态
        StopAllCoroutines();
        MonoSingleton<CharacterManager>.instance.StopCharacterAnim(_friendCharacter);
        PlayGreetFinish();


        // With three items, successive calls pick indices 0, 1, 2, then 0 again.
        FriendGreetItem friendGreetItem = _friendGreetItemLst[_curGreetIndex++ % _friendGreetItemLst.Count];

        _curCharacterAnimPath = friendGreetItem.animPath;

        HideAndStopGreetingEffect();

        LoadAndPlayGreet(friendGreetItem.animPath, friendGreetItem.audioPath);
    }


    /// <summary>
    /// 2021年1月15日
    /// 结束后停止一切状态并关闭
    /// </summary>
    private void PlayGreetFinish()
    {
        // Also runs when the body animation ends, through OnCharacterAnimationEnd.
        StopGreetingAudio();

        HideAndStopGreetingEffect();
    }


    /// <summary>
    /// 停止模型的音频播放及口型状态,解决多语言问题
    /// </summary>
    public void StopGreetingAudio()
    {
        // Lip sync is stopped and its clip cleared, so a later Play cannot resume the previous
        // greeting's audio.
        if (_salsa3D != null)
        {
            _salsa3D.Stop();
            _salsa3D.SetAudioClip(null);
        }


        if (_salsaSync)
        {
            _salsaSync.enabled = false;
        }


        // The character is returned to the default breath animation after its player stops.
        if (_friendCharacter)
        {
            _friendCharacter.animationPlayer.Stop();
            _friendCharacter.animationPlayer.PlayDefaultBreathAnim();
        }
    }

    /// <summary>
    /// 当互动状态结束后结束播放英文说话口型
    /// </summary>
    public void CloseMouthIsOpen()
    {
        if (_salsaSync != null)
        {
            _salsaSync.enabled = false;
        }
    }


    /// <summary>
    /// 根据动画路径加载播放动画
    /// 需规定英文文件名结构，两个动画所在的同一个目录下，
    ///动画名称只有后缀 _male and  _female
    /// </summary>
    /// <param name="handleLoadEffectFinish"></param>
    private void LoadAndPlayGreetingEffect(Action handleLoadEffectFinish = null)
    {
        Debug.Log("LoadAndPlayEffect");

        // Without an animation path, no effect can be derived, so the caller continues
        // immediately.
        if (String.IsNullOrEmpty(_curCharacterAnimPath))
        {
            handleLoadEffectFinish?.Invoke();
            return;
        }

        // The effect is reloaded only when none exists or the animation path changed; otherwise
        // the cached one is reused. The last path is recorded before the asynchronous load
        // finishes.
        if (_greetingEffectGo == null || _curCharacterAnimPath != _lastCharacterAnimPath)
        {
            _lastCharacterAnimPath = _curCharacterAnimPath;

            if (_greetingEffectGo != null)
            {
                _greetingEffectGo.SetActive(false);
                GameObject.Destroy(_greetingEffectGo);
                _greetingEffectGo = null;
            }

            //加载新的粒子特效
            var bgAssetPath = _curCharacterAnimPath.Substring(0,
                                  _curCharacterAnimPath.Length - _friendCharacter.CharacterSex.ToString().Length) +
                              "prop";
            Debug.LogFormat("LoadAndPlayGreetingEffect bgAsssetPath => {0}", bgAssetPath);
            // When the prop file is absent, the callback still runs, so the greeting plays without
            // an effect.
            if (Utils.FileUtility.Exists(bgAssetPath))
            {
                var assetName = QFrame.Path.GetFileName(bgAssetPath, true);
                MonoSingleton<ResourceManager>.instance.LoadAssetAsync<GameObject>(bgAssetPath, assetName,
                    (effectPrefab) =>
                    {
                        if (effectPrefab == null)
                        {
                            Debug.LogErrorFormat("LoadAndPlayGreetingEffect load error abName => {0}",
                                bgAssetPath);
                            handleLoadEffectFinish?.Invoke();
                            return;
                        }

                        _greetingEffectGo = GameObject.Instantiate(effectPrefab, _characterRootTf);
                        _greetingEffectGo.transform.localPosition = Vector3.zero;
                        _greetingEffectGo.transform.localScale = Vector3.one;

                        _greetingEffectAnim = _greetingEffectGo.GetComponent<Animation>();
                        _greetingEffectAnim.playAutomatically = false;

                        // The new effect stays hidden until the replay shows it. Cameras inside
                        // the prefab, inactive ones too, are removed so they cannot render over the scene.
                        HideAndStopGreetingEffect();
                        var cams = _greetingEffectGo.GetComponentsInChildren<Camera>(true);
                        if (cams != null && cams.Length > 0)
                        {
                            for (var i = 0; i < cams.Length; i++)
                            {
                                if (cams[i] != null)
                                {
                                    cams[i].gameObject.SetActive(false);
                                    GameObject.Destroy(cams[i].gameObject);
                                }
                            }
                        }

                        // Invoked only after the effect is created, hidden and stripped of
                        // cameras.
                        handleLoadEffectFinish?.Invoke();
                    });
            }
            else
            {
                Debug.LogErrorFormat("LoadAndPlayGreetingEffect file not exit => {0}", bgAssetPath);
                handleLoadEffectFinish?.Invoke();
            }
        }
        else
        {
            // Stop followed by Play restarts the cached effect from its beginning.
            if (_greetingEffectGo != null)
            {
                _greetingEffectGo.SetActive(true);
                _greetingEffectAnim.Stop();
                _greetingEffectAnim.Play();
            }

            handleLoadEffectFinish?.Invoke();
        }
    }

    /// <summary>
    /// 隐藏 并 stop 播放 加载的特效动画
    /// </summary>
    public void HideAndStopGreetingEffect()
    {
        // Only hides the effect and stops its animation; the object is kept for reuse.
        if (_greetingEffectGo != null)
        {
            if (_greetingEffectAnim != null)
            {
                _greetingEffectAnim.Stop();
            }

            _greetingEffectGo.SetActive(false);
        }
    }

    /// <summary>
    /// 停止并销毁加载的特效动画
    /// </summary>
    public void DestoryGreetingEffect()
    {
        if (_greetingEffectGo != null)
        {
            if (_greetingEffectAnim != null)
            {
                _greetingEffectAnim.Stop();
            }

            _greetingEffectGo.SetActive(false);
            GameObject.Destroy(_greetingEffectGo);
        }

        // Clearing the last path forces the next LoadAndPlayGreetingEffect into the load branch,
        // even within the same frame, before Unity's destroyed object compares equal to null.
        _lastCharacterAnimPath = string.Empty;
    }

    private void Update()
    {
        // Pressing X stops the greeting audio and returns the character to breathing.
        if (Input.GetKeyDown(KeyCode.X))
        {
            StopGreetingAudio();
        }
    }

    /// <summary>
    /// 从 壳里面 获取朋友相关Json路径
    /// </summary>
    /// <returns></returns>
    private string UnityGetFriendJsonPath()
    {
        Debug.LogFormat("PlayMyHomeGreetinig::UnityGetFriendJsonPath");
        // Returns the path to the friend JSON, as supplied by HomeNative, after logging the call.
        return HomeNative._unityGetFriendJsonPath();
    }

    /// <summary>
    /// 获取测试用的信息
    /// </summary>
    /// <returns></returns>
    private string UnityGetFriendGreetJson()
    {
        Debug.LogFormat("PlayMyHomeGreetinig::UnityGetFriendGreetJson");
        return HomeNative._unityGetFriendGreetJson();
    }

    /// <summary>
    /// 告诉壳 greet 播放完成
    /// </summary>
    /// <param name="id"></param>
    private void UnityGreetPlayFinish(string id)
    {
        Debug.LogFormat("PlayMyHomeGreetinig::UnityGreetPlayFinish greet 播放完成 {0}", id);
        // Passes the finished greeting's id to HomeNative.
        HomeNative._unityGreetPlayFinish(id);
    }
}
