/*
 * Drives a scene in which one loaded character plays a queue of greets. Native code supplies a
 * character JSON path and a greet list JSON, the character is assembled, and the first greet plays
 * once the character is ready. Each greet loads an animation bundle, an optional effect prefab
 * whose path comes from the animation path, and a wav clip that drives SALSA lip sync. A short tap
 * on the character finishes the current greet and starts the next one. _curGreetIndex,
 * _checkGreetDic and _greetCount track progress, _greetLoadId lets stale asynchronous loads drop
 * their results, and progress and exit are reported through HomeNative.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using Jalnetro.Characters;
using System.Collections.Generic;
using Jalnetro.Resources;
using System.IO;
using CrazyMinnow.SALSA;
using CrazyMinnow.SALSA.Sync;
using QFrame;

namespace FriendGreet
{
    public class FriendGreetComponent : MonoBehaviour
    {
        /// <summary>
        /// 菊花
        /// </summary>
        public LoadingView loadingView;
        /// <summary>
        /// Found by child path in Awake, as are the next two fields; the null checks there keep any
        /// value that is already set.
        /// </summary>
        private FriendGreetView _friendGreetView;
        private Transform _characterRootTf;
        /// <summary>
        /// Set in HandleInitCharacterFinish; the greet playback methods assume it is set by the
        /// time they run.
        /// </summary>
        private Character _friendCharacter;
        private MicroPhoneManager _microPhoneManager;

        /// <summary>
        /// greet item config
        /// </summary>
        private List<FriendGreetItem> _friendGreetItemLst;
        /// <summary>
        /// 播放第几条
        /// </summary>
        private int _curGreetIndex = 0;
        /// <summary>
        /// 查看数量
        /// </summary>
        private int _greetCount;
        /// <summary>
        /// 检查重复性的dictionary
        /// </summary>
        Dictionary<string, bool> _checkGreetDic;

        //SALSA
        private Salsa3D _salsa3D;
        //exp
        private CM_SalsaSync _salsaSync;
        //点击角色
        private Vector3 _orgPos;

        //greeting effect
        private GameObject _greetingEffectGo;
        /// <summary>
        /// Animation on the effect instance; playAutomatically is turned off so it plays only when
        /// LoadAndPlayGreetingEffect restarts it.
        /// </summary>
        private Animation _greetingEffectAnim;
        //characther anim path
        private string _curCharacterAnimPath;
        //raised when a greet starts or the greets end; loads begun before that drop their result
        private int _greetLoadId;


        private void Awake()
        {
            if (_friendGreetView == null)
            {
                _friendGreetView = this.transform.FindComponent<FriendGreetView>("FriendGreetView");
            }

            if (_characterRootTf == null)
            {
                _characterRootTf = this.transform.FindComponent<Transform>("CharacterRoot");
            }

            if (_microPhoneManager == null)
            {
                _microPhoneManager = this.transform.FindComponent<MicroPhoneManager>("MicroPhone");
            }
        }

        private void Start()
        {
            string friendJsonPath = UnityGetFriendJsonPath();

            Debug.LogFormat("FriendGreetComponent::Start friendJsonPath => {0}", friendJsonPath);

            // Order matters here: InitData fills the list and count that InitView displays, and
            // both must finish before the character loads, because HandleInitCharacterFinish reads
            // the list to play the first greet.
            InitData();

            InitView();

            InitCharacter(friendJsonPath, HandleInitCharacterFinish);
        }

        private void InitData()
        {
            _curGreetIndex = 0;
            string friendGreetJsonStr = UnityGetFriendGreetJson();

            Debug.LogFormat("FriendGreetComponent::InitData friendGreetJsonStr => {0}", friendGreetJsonStr);

            // On empty JSON, unparsable JSON or a missing list, this method returns with the list
            // null and _greetCount at 0; the badge then stays hidden, taps do nothing and no first
            // greet plays.
            if (string.IsNullOrEmpty(friendGreetJsonStr))
            {
                Debug.LogErrorFormat("FriendGreetComponent::InitData greetJsonStr is null");
                return;
            }

            FriendGreetConfig friendGreetConfig = null;
            // A parse exception is logged and leaves the config null, which the next check
            // handles.
            try
            {
                friendGreetConfig = Json.ToObject<FriendGreetConfig>(friendGreetJsonStr);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("FriendGreetComponent::InitData parse json error => {0}", e.ToString());
            }

            if (friendGreetConfig == null)
            {
                Debug.LogErrorFormat("FriendGreetComponent::InitData friendGreetConfig is null");
                return;
            }

            _friendGreetItemLst = friendGreetConfig.friendGreetItemLst;

            if (_friendGreetItemLst == null)
            {
                Debug.LogErrorFormat("FriendGreetComponent::InitData json prase error");
                return;
            }

            // _greetCount starts as the number of greets and later counts down the greets that
            // have not yet been finished once.
            _greetCount = _friendGreetItemLst.Count;

            // Each id maps to whether it has been finished once; Add throws on a repeated key, so
            // ids must be distinct.
            if (_checkGreetDic == null)
            {
                _checkGreetDic = new Dictionary<string, bool>(_greetCount);
                for (int i = 0; i < _greetCount; i++)
                {
                    _checkGreetDic.Add(_friendGreetItemLst[i].id, false);
                }
            }
        }

        private void InitView()
        {
            // The view's InitView hides the badge, so the count has to be applied after it; the
            // badge shows only when at least one greet exists.
            _friendGreetView.handleCloseCallBack = HandleExitScene;
            _friendGreetView.InitView();
            _friendGreetView.UpdateGreetCount(_greetCount);
            _friendGreetView.SetBgGreetCountActive(_greetCount > 0);
        }

        private void Update()
        {
            // A press records the pointer position, and the release counts as a tap only if the
            // pointer moved at most 5 pixels. For example, a press at (100,100) and a release at
            // (103,104) give a distance of 5 and still tap, while a release at (100,106) gives 6
            // and is ignored as a drag.
            if (Input.GetMouseButtonDown(0))
            {
                _orgPos = Input.mousePosition;
            }

            if (Input.GetMouseButtonUp(0))
            {
                float dragDistance = Vector3.Distance(Input.mousePosition, _orgPos);

                if (dragDistance > 5f)
                {
                    return;
                }

                // The tap is cast from the main camera; any hit object whose name contains
                // "Character" advances to the next greet.
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.collider.gameObject.name.Contains("Character"))
                    {
                        PlayNextGreet();
                    }
                }
            }
        }

        /// <summary>
        /// 进入场景， 加载角色
        /// </summary>
        private void InitCharacter(string characterJsonPath, Action<Character> handleInitCharacter)
        {
            // With no path the character is never assembled, so HandleInitCharacterFinish never
            // runs, the loading view is not removed and no greet plays.
            if (string.IsNullOrEmpty(characterJsonPath))
            {
                Debug.LogFormat("FriendGreetComponent::InitCharacter parame error");
                return;
            }

            // Assembly runs only while no character exists; CharacterManager hands the new
            // Character to the callback.
            if (_friendCharacter == null)
            {
                MonoSingleton<CharacterManager>.instance.AssembleCharacter(characterJsonPath, CharacterType.Salsa, handleInitCharacter);
            }
        }

        /// <summary>
        /// Finishes scene setup once the character arrives: it removes the loading view, attaches
        /// the character under the root with an identity local transform, and prepares SALSA.
        /// </summary>
        private void HandleInitCharacterFinish(Character chara)
        {
            loadingView.DestroySelf();

            Debug.Log("FriendGreetComponent::HandleInitCharacterFinish");

            _friendCharacter = chara;
            _friendCharacter.transform.SetParent(_characterRootTf);
            _friendCharacter.transform.localPosition = Vector3.zero;
            _friendCharacter.transform.localEulerAngles = Vector3.zero;
            _friendCharacter.transform.localScale = Vector3.one;

            _friendCharacter.SetDynamicBoneEnable(true);

            // GetOrAddComponent reuses components already on the animation player's object; sync
            // stays off until ReplayGreeting starts the audio.
            _salsa3D = _friendCharacter.animationPlayer.gameObject.GetOrAddComponent<Salsa3D>();
            _salsaSync = _friendCharacter.animationPlayer.gameObject.GetOrAddComponent<CM_SalsaSync>();
            _salsaSync.enabled = false;

            // The first greet starts here rather than on a tap, and native is told which id is now
            // showing.
            if (_friendGreetItemLst != null && _friendGreetItemLst.Count > 0)
            {
                FriendGreetItem itemGreet = _friendGreetItemLst[_curGreetIndex];
                if (itemGreet != null)
                {
                    LoadAndPlayGreet(itemGreet.animPath, itemGreet.audioPath);
                    UnityGreetPlayNext(itemGreet.id);
                }
            }

            //unity 此时才初始化完成，再调用native, 因为创建角色需要时间，导致卡顿
            UnityAssembleCharacterFinish();

            //go to the home, unload the Scene
            MonoSingleton<Home>.instance.ShowCurrentSceneSuccess();
        }

        /// <summary>
        /// Starts a greet. It records the animation path for the effect lookup and bumps
        /// _greetLoadId so that loads from an earlier greet drop their results. It then makes sure
        /// the effect exists before ReplayGreeting loads the animation and audio. The effect loader
        /// calls back on every path, even when no effect is found, so the greet goes on without
        /// one.
        /// </summary>
        private void LoadAndPlayGreet(string animPath, string audioPath = "", Action<AudioClip> handleCallBack = null)
        {
            if (string.IsNullOrEmpty(animPath))
            {
                Debug.LogError("FriendGreetComponent::LoadAndPlayGreet param animPath is null");
                return;
            }
            Debug.LogFormat("FriendGreetComponent::LoadAndPlayGreet animPath => {0} | audioPath => {1}", animPath, audioPath);

            _curCharacterAnimPath = animPath;
            ++_greetLoadId;

            LoadAndPlayGreetingEffect(
                () =>
                {
                    StartCoroutine(ReplayGreeting(animPath, audioPath, handleCallBack));
                });
        }

        /// <summary>
        /// load anim abs, then assign anim to model
        /// </summary>
        /// <param name="animPath"></param>
        private void LoadGreetAnim(string animPath, Action<bool> handleLoadAnimFinish = null)
        {
            if (string.IsNullOrEmpty(animPath))
            {
                Debug.LogError("FriendGreetComponent::LoadGreetAnim param is error");
                return;
            }

            // loadId captures the current greet. A result that arrives after another greet
            // started, or after the greets ended, is dropped without calling handleLoadAnimFinish.
            string assetName = QFrame.Path.GetFileName(animPath, true);
            int loadId = _greetLoadId;

            MonoSingleton<QFrame.ResourceManager>.instance.LoadAssetAsync<GameObject>(animPath, assetName, (asset) =>
            {
                if (loadId != _greetLoadId)
                {
                    return;
                }

                if (asset != null)
                {
                    // The prefab's Scenario holds one animation set per character, chosen by the
                    // character's index; for example, index 1 takes animations[1] for both the
                    // body clip and the eye clips.
                    Scenario scenario = asset.GetComponent<Scenario>();

                    if (scenario == null)
                    {
                        Debug.LogErrorFormat("bundle  the script PlayGreeting is null  => {0}", animPath);
                        if (handleLoadAnimFinish != null)
                        {
                            handleLoadAnimFinish(false);
                        }
                        return;
                    }

                    int characterIndex = _friendCharacter.index;
                    AnimationClip bodyClip = scenario.animations[characterIndex].bodyClip;
                    AnimationClip[] eyeClipArray = scenario.animations[characterIndex].eyeAnimations;
                    var qAnimation = _friendCharacter.animationPlayer.gameObject.GetOrAddComponent<QAnimation>();
                    // QAnimation adds start and end events to the body clip, and its end callback
                    // routes to OnCharacterAnimationEnd, so a greet finishes on its own when the
                    // body clip ends.
                    if (qAnimation != null)
                    {
                        qAnimation.OnAnimationEnd = OnCharacterAnimationEnd;
                        qAnimation.SetAnimEvent(bodyClip);
                    }
                    _friendCharacter.animationPlayer.PlayBodyAnimation(bodyClip);
                    _friendCharacter.animationPlayer.PlayEyeAnimation(eyeClipArray);
                    if (handleLoadAnimFinish != null)
                    {
                        handleLoadAnimFinish(true);
                    }
                }
                else
                {
                    if (handleLoadAnimFinish != null)
                    {
                        handleLoadAnimFinish(false);
                    }
                    Debug.LogErrorFormat("PlayGreeting load bundle is error  => {0}", animPath);
                }
            });
        }

        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="audioPath"></param>
        private void LoadGreetAudio(string audioPath, Action<AudioClip> handleLoadAudioFinish = null)
        {
            if (string.IsNullOrEmpty(audioPath))
            {
                Debug.LogError("FriendGreetComponent::LoadGreetAudio param is error");
                return;
            }

            // GetExtension includes the dot, as in ".wav", which still passes the substring check;
            // any other extension is rejected before loading.
            var extention = System.IO.Path.GetExtension(audioPath);
            if (!extention.Contains("wav"))
            {
                Debug.LogError("FriendGreetComponent::LoadGreetAudio load file Extension is wav");
                return;
            }

            //native 下载的音频会在沙盒的remote目录下面
            audioPath = QFrame.Path.GetRemotePath(audioPath);

            //加载音频
            StartCoroutine(_microPhoneManager.LoadAudioClip(audioPath, (audioClip) =>
            {
                // A null clip is logged and the callback is skipped, so ReplayGreeting never
                // starts lip sync or the effect for that greet.
                if (audioClip == null)
                {
                    Debug.LogError("FriendGreetComponent::LoadGreetAudio load audio error");
                    return;
                }

                if (handleLoadAudioFinish != null)
                {
                    handleLoadAudioFinish(audioClip);
                }
            }));
        }

        /// <summary>
        /// call when character play animation finish
        /// </summary>
        /// <param name="clipName"></param>
        private void OnCharacterAnimationEnd(string clipName)
        {
            // Marks the greet finished when its body clip ends. A later tap still advances, and
            // the id check in PlayGreetFinish keeps the count from dropping twice.
            PlayGreetFinish();
        }

        /// <summary>
        /// 重新播放伙伴动作，audio not change 
        /// </summary>
        private void RePlayAnimAndGreeting()
        {
            if (_friendCharacter == null)
            {
                return;
            }

            MonoSingleton<CharacterManager>.instance.StopCharacterAnim(_friendCharacter);

            MonoSingleton<CharacterManager>.instance.RePlayCharacterAnim(_friendCharacter);
        }

        /// <summary>
        /// 播放下一个伙伴动作
        /// </summary>
        private void PlayNextGreet()
        {
            if (_friendGreetItemLst == null)
            {
                return;
            }

            // With three greets: from index 0 a tap finishes greet 0 and plays greet 1; from index
            // 2 it finishes greet 2, moves to 3 and shows the end view; from index 3 the else
            // branch shows the end view again. PlayGreetFinish runs before the index moves, so it
            // marks the greet that was on screen.
            if (_curGreetIndex < _friendGreetItemLst.Count)
            {
                PlayGreetFinish();

                ++_curGreetIndex;

                if (_curGreetIndex >= _friendGreetItemLst.Count)
                {
                    // Past the last greet, native gets an empty id to say that no greet is
                    // showing.
                    UnityGreetPlayNext("");

                    DestoryGreetingEffect();

                    ShowNoGreetView();

                    return;
                }

                var itemGreet = _friendGreetItemLst[_curGreetIndex];
                if (itemGreet != null)
                {
                    UnityGreetPlayNext(itemGreet.id);

                    // The effect is destroyed because LoadAndPlayGreetingEffect loads a prefab
                    // only when none is cached, and the new greet's effect path comes from its own
                    // animation path.
                    DestoryGreetingEffect();
                    LoadAndPlayGreet(itemGreet.animPath, itemGreet.audioPath);
                }
            }
            else
            {
                UnityGreetPlayNext("");

                DestoryGreetingEffect();

                ShowNoGreetView();
            }
        }

        /// <summary>
        /// 重播
        /// </summary>
        private void ReplayGreet()
        {
            // Replays the greet at the current index; once the index has moved past the end,
            // nothing replays. The cached effect is kept, since the animation path is the same.
            if (_friendGreetItemLst == null || _curGreetIndex >= _friendGreetItemLst.Count)
            {
                return;
            }

            FriendGreetItem itemGreet = _friendGreetItemLst[_curGreetIndex];
            if (itemGreet != null)
            {
                LoadAndPlayGreet(itemGreet.animPath, itemGreet.audioPath);
            }
        }

        /// <summary>
        /// show no more greet
        /// </summary>
        private void ShowNoGreetView()
        {
            // Ends the deferred breath of PlayGreetFinish, which would cut the no-message clip short,
            // and the greet loads still under way.
            StopAllCoroutines();
            ++_greetLoadId;

            _friendGreetView.SetBgGreetCountActive(false);
            _friendGreetView.SetNoMoreGreetActive(true);

            if (_salsa3D != null)
            {
                _salsa3D.Stop();
            }

            if (_salsaSync != null)
            {
                _salsaSync.enabled = false;
            }

            // The no-message clip plays first, and its completion callback starts the breath clip
            // through a coroutine.
            MonoSingleton<CharacterManager>.instance.StopCharacterAnim(_friendCharacter);

            //default anim
            _friendCharacter.animationPlayer.PlayDefalutNoMessageAnim((clipName) =>
            {
                StartCoroutine(_friendCharacter.animationPlayer.PlayDefalutWithClipName("PlayDefaultBreathAnim"));
            });
        }

        /// <summary>
        /// 播放一条greet 完成
        /// </summary>
        private void PlayGreetFinish()
        {
            // Stops lip sync, animation and effect, and clears QAnimation's callbacks so a late
            // end event cannot finish the greet again. The character returns to the breath clip on
            // the next frame.
            if (_salsa3D != null)
            {
                _salsa3D.Stop();
            }

            if (_salsaSync != null)
            {
                _salsaSync.enabled = false;
            }

            _friendCharacter.animationPlayer.Stop();

            QAnimation animation = _friendCharacter.animationPlayer.gameObject.GetComponent<QAnimation>();
            if (animation != null)
            {
                animation.OnAnimationStart = null;
                animation.OnAnimationEnd = null;
            }

            HideAndStopGreetingEffect();

            StartCoroutine(DelayPlayDefaultAnim());

            // The count changes only on the first finish of each id. With 3 greets, finishing
            // greet 0 sets the count to 2 and reports it to native; finishing it again after a
            // replay returns here with nothing changed.
            var id = _friendGreetItemLst[_curGreetIndex].id;

            if (_checkGreetDic[id])
            {
                return;
            }

            _checkGreetDic[id] = true;

            --_greetCount;

            _friendGreetView.UpdateGreetCount(_greetCount);
            _friendGreetView.SetBgGreetCountActive(_greetCount > 0);

            UnityGreetPlayFinish(id);
        }

        /// <summary>
        /// Waits one frame, then stops the player and starts the breath clip.
        /// </summary>
        private IEnumerator DelayPlayDefaultAnim()
        {
            yield return null;

            _friendCharacter.animationPlayer.Stop();

            _friendCharacter.animationPlayer.PlayDefaultBreathAnim(null);
        }

        /// <summary>
        /// Runs one greet once the effect is ready: it waits a frame, then loads the animation. On
        /// success it stops the character, hides the effect and loads the audio. When the clip
        /// arrives and the greet is still current, SALSA gets the clip, the character animation
        /// restarts, the effect is shown from its start and lip sync begins, all in the same frame.
        /// </summary>
        private IEnumerator ReplayGreeting(string animPath, string audioPath = "", Action<AudioClip> handleCallBack = null)
        {
            // loadId is captured before the yield; a greet started or ended during that frame
            // makes the two values differ and ends this run.
            int loadId = _greetLoadId;
            yield return null;

            if (loadId != _greetLoadId)
            {
                yield break;
            }

            //load anim
            LoadGreetAnim(animPath, (ret) =>
            {
                if (ret)
                {
                    MonoSingleton<CharacterManager>.instance.StopCharacterAnim(_friendCharacter);

                    HideAndStopGreetingEffect();

                    //load audio
                    LoadGreetAudio(audioPath, (audioClip) =>
                    {
                        // Checked again because the audio load is asynchronous, and a newer greet
                        // may have started in the meantime.
                        if (loadId != _greetLoadId)
                        {
                            return;
                        }

                        audioClip.name = "greeting";

                        _salsa3D.SetAudioClip(audioClip);
                        _salsa3D.Stop();

                        MonoSingleton<CharacterManager>.instance.RePlayCharacterAnim(_friendCharacter);

                        // When an effect was found it is cached by now, so this call takes the
                        // branch that shows it and restarts its animation.
                        LoadAndPlayGreetingEffect(null);

                        _salsa3D.Play();
                        _salsaSync.enabled = true;
                    });
                }
            });
        }

        private void LoadAndPlayGreetingEffect(Action handleLoadEffectFinish = null)
        {
            Debug.Log("LoadAndPlayEffect");

            if (string.IsNullOrEmpty(_curCharacterAnimPath))
            {
                if (handleLoadEffectFinish != null)
                {
                    handleLoadEffectFinish();
                }

                return;
            }

            if (_greetingEffectGo == null)
            {
                // Drops as many trailing characters as the character's CharacterSex name has, then
                // appends "prop". For a path ending "wave_abcd" and a four-letter sex name, the
                // result ends "wave_prop". Only the length is used; no suffix is compared.
                var effectPath = _curCharacterAnimPath.Substring(0, _curCharacterAnimPath.Length - _friendCharacter.CharacterSex.ToString().Length) + "prop";

                if (Utils.FileUtility.Exists(effectPath))
                {
                    var assetName = QFrame.Path.GetFileName(effectPath, true);

                    // Unlike the animation, this prefab loads synchronously, so the callback runs
                    // within the same call.
                    var effectPrefab = MonoSingleton<QFrame.ResourceManager>.instance.LoadAsset<GameObject>(effectPath, assetName);

                    if (effectPrefab == null)
                    {
                        Debug.LogErrorFormat("LoadAndPlayGreetingEffect load error abName => {0}", effectPath);
                        if (handleLoadEffectFinish != null)
                        {
                            handleLoadEffectFinish();
                        }
                        return;
                    }

                    // The instance is parented to the character root and hidden at once;
                    // ReplayGreeting shows it only when the audio is ready.
                    _greetingEffectGo = GameObject.Instantiate<GameObject>(effectPrefab, _characterRootTf);
                    _greetingEffectGo.transform.localPosition = Vector3.zero;
                    _greetingEffectGo.transform.localScale = Vector3.one;

                    _greetingEffectAnim = _greetingEffectGo.GetComponent<Animation>();
                    _greetingEffectAnim.playAutomatically = false;
                    HideAndStopGreetingEffect();

                    // Cameras inside the effect prefab are removed so only the scene's own cameras
                    // render; the effect is hidden by now, so inactive ones are searched too.
                    Camera[] effectCameraArr = _greetingEffectGo.GetComponentsInChildren<Camera>(true);

                    if (effectCameraArr != null && effectCameraArr.Length > 0)
                    {
                        for (int i = 0; i < effectCameraArr.Length; i++)
                        {
                            if (effectCameraArr[i] != null)
                            {
                                effectCameraArr[i].gameObject.SetActive(false);
                                Destroy(effectCameraArr[i].gameObject);
                            }
                        }
                    }

                    if (handleLoadEffectFinish != null)
                    {
                        handleLoadEffectFinish();
                    }
                }
                else
                {
                    Debug.LogErrorFormat("LoadAndPlayGreetingEffect file not exit => {0}", effectPath);
                    if (handleLoadEffectFinish != null)
                    {
                        handleLoadEffectFinish();
                    }
                }
            }
            else
            {
                // For a cached instance, Stop rewinds its animation, so Play restarts it from the
                // beginning.
                if (_greetingEffectGo != null)
                {
                    _greetingEffectGo.SetActive(true);
                    _greetingEffectAnim.Stop();
                    _greetingEffectAnim.Play();
                }

                if (handleLoadEffectFinish != null)
                {
                    handleLoadEffectFinish();
                }
            }
        }

        /// <summary>
        /// 隐藏和停止播放特效（战斗特效）
        /// </summary>
        private void HideAndStopGreetingEffect()
        {
            // Keeps the instance for reuse, unlike DestoryGreetingEffect.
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
        /// 销毁战斗特效
        /// </summary>
        private void DestoryGreetingEffect()
        {
            if (_greetingEffectGo != null)
            {
                if (_greetingEffectAnim != null)
                {
                    _greetingEffectAnim.Stop();
                }
                _greetingEffectGo.SetActive(false);
                Destroy(_greetingEffectGo);
                // Clearing the field makes the next LoadAndPlayGreetingEffect load the prefab
                // again from the current animation path.
                _greetingEffectGo = null;
            }
        }

        /// <summary>
        /// 退出场景
        /// </summary>
        private void HandleExitScene()
        {
            // Runs from the close button: it stops lip sync and asks native to leave. The
            // character is destroyed only when native calls NativeExitFriendGreetScene.
            if (_salsa3D != null)
            {
                _salsa3D.Stop();
            }

            if (_salsaSync != null)
            {
                _salsaSync.enabled = false;
            }

            UnityExitFriendGreetScene();
        }

        /// <summary>
        /// native call, to replay greet
        /// </summary>
        public void NativeReplayGreet()
        {
            Debug.LogFormat("FriendGreetComponent::NativeReplayGreet");

            ReplayGreet();
        }

        /// <summary>
        /// Does nothing before the character is assembled; otherwise lip sync stops, the
        /// received-message clip plays, and its callback starts the breath clip.
        /// </summary>
        public void NativeSendGreetFinish()
        {
            Debug.LogFormat("FriendGreetComponent::NativeSendGreetFinish");

            if (_friendCharacter != null)
            {
                if (_salsaSync != null)
                {
                    _salsaSync.enabled = false;
                }

                _friendCharacter.animationPlayer.PlayDefalutRecMsgAnim((clipName) =>
                            {
                                StartCoroutine(_friendCharacter.animationPlayer.PlayDefalutWithClipName("PlayDefaultBreathAnim"));
                            });
            }
        }

        /// <summary>
        /// native call, destroy the Scene
        /// </summary>
        public void NativeExitFriendGreetScene()
        {
            Debug.LogFormat("FriendGreetComponent::NativeExitFriendGreetScene");

            if (_salsa3D != null)
            {
                _salsa3D.Stop();
            }

            if (_friendCharacter != null)
            {
                // Stops the character's animation before destroying its GameObject.
                MonoSingleton<CharacterManager>.instance.StopCharacterAnim(_friendCharacter);
                Destroy(_friendCharacter.gameObject);
            }
        }

        /// <summary>
        /// Each Unity* method below logs and forwards to the matching HomeNative call.
        /// </summary>
        private string UnityGetFriendJsonPath()
        {
            Debug.LogFormat("FriendGreetComponent::UnityGetFriendJsonPath");

            return HomeNative._unityGetFriendJsonPath();
        }

        private string UnityGetFriendGreetJson()
        {
            Debug.LogFormat("FriendGreetComponent::UnityGetFriendGreetJson");

            return HomeNative._unityGetFriendGreetJson();
        }

        private void UnityAssembleCharacterFinish()
        {
            Debug.LogFormat("FriendGreetComponent::UnityAssembleCharacterFinish");

            HomeNative._unityAssembleCharacterFinish("FriendGreet");
        }

        /// <summary>
        /// 播放下一条feedback完成
        /// </summary>
        /// <param name="id"></param>
        private void UnityGreetPlayNext(string id)
        {
            Debug.LogFormat("FriendGreetComponent::UnityGreetReplayFinish greet 播放完成 {0}", id);

            // Receives the id now showing, or an empty string once past the last greet.
            HomeNative._unityGreetPlayNext(id);
        }

        /// <summary>
        /// 一条greet 播放完成
        /// </summary>
        /// <param name="id"></param>
        private void UnityGreetPlayFinish(string id)
        {
            Debug.LogFormat("FriendGreetComponent::UnityGreetPlayFinish greet 播放完成 {0}", id);

            // Sent only the first time each id finishes, from PlayGreetFinish.
            HomeNative._unityGreetPlayFinish(id);
        }

        /// <summary>
        /// 退出greeting场景
        /// </summary>
        private void UnityExitFriendGreetScene()
        {
            Debug.LogFormat("FriendGreetComponent::UnityExitFriendGreetScene 退出场景");

            HomeNative._unityExitFriendGreetScene();
        }
    }
}
