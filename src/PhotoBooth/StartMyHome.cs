/*
 * Builds the home photo-booth scene from JSON supplied by HomeNative, on Start and again on each
 * reset. A rebuild destroys the booth instance left by the previous build and clears the entity
 * and character managers. It then instantiates the prefab, assembles the home from the layout JSON
 * (or a default string when that is empty), and initializes characters from a second JSON. When
 * character setup completes, the loading canvas is hidden and both HomeNative and Home are told
 * the scene is ready.
 */
using UnityEngine;
using QFrame;
using MyHome;

namespace PhotoBooth
{
    public class StartMyHome : MonoBehaviour
    {
        public GameObject loadingCanvas;

        public GameObject photoBoothPrefab;

        public RenderNeedTexture HomeRenderNeedTexture;

        private GameObject lastCreatPhotoBoothGameObject;


        public GameObject doubleStickerRenderObj;
        private string otherJson = string.Empty;

        void Start()
        {
            CreatEditerPhotoBooth();
        }

        /// <summary>
        /// 2020年12月17日 加新需求，详情500页
        /// </summary>
        public void ResetMyhome()
        {
            // The edit flag is cleared before the rebuild, so the rebuilt home starts out of edit
            // mode.
            MonoSingleton<Home>.instance.mMyEditNow = false;

            CreatEditerPhotoBooth();
        }


        public void CreatEditerPhotoBooth()
        {
            // Hidden at the start of every build and shown again only when the other-character
            // JSON is non-empty, so a rebuild never keeps the previous build's state.
            doubleStickerRenderObj.SetActive(false);

            string myhomeJson = HomeNative._getMyHomeJsonData();
            Debug.LogError("myhomeJson == " + myhomeJson);
            if (myhomeJson == string.Empty)
            {
                myhomeJson = Help.GetDefalutHomeJsonStr();
            }

            // Keeps at most one booth from this component alive; without this, each reset would
            // stack another prefab instance in the scene.
            if (lastCreatPhotoBoothGameObject != null)
            {
                lastCreatPhotoBoothGameObject.SetActive(false);
                GameObject.Destroy(lastCreatPhotoBoothGameObject);
                lastCreatPhotoBoothGameObject = null;
            }

            otherJson = HomeNative._getPhotoBoothOtherJson();
            if (!otherJson.Equals(string.Empty))
            {
                doubleStickerRenderObj.SetActive(true);
            }
            // Both managers are emptied before the new prefab is created, so the new booth
            // registers its entities and characters from scratch.
            MyHomeEntityManager.Instance.Clear();

            MonoSingleton<CharacterManager>.instance.ClearCharacters();

            GameObject MyhomePhotoGO = GameObject.Instantiate<GameObject>(photoBoothPrefab);
            MyhomePhotoGO.transform.localPosition = Vector3.zero;


            MyhomePhotoGO.name = photoBoothPrefab.name;

            Debug.LogError("MyhomePhotoGO localPosition==" + MyhomePhotoGO.transform.localPosition);
            Debug.LogError("MyhomePhotoGO position==" + MyhomePhotoGO.transform.position);

            MyHomeComponent cMyHomeComponent = MyhomePhotoGO.GetComponent<MyHomeComponent>();


            if (!myhomeJson.Equals(string.Empty))
            {
                cMyHomeComponent.AssetmbleHome(myhomeJson);
            }

            lastCreatPhotoBoothGameObject = MyhomePhotoGO;

            //2020年9月17日  加上双拼


            cMyHomeComponent.InitCharacters(otherJson, () =>
            {
                loadingCanvas.SetActive(false);
                HomeNative._unityAssembleCharacterFinish("Myhome");
                MonoSingleton<Home>.instance.ShowCurrentSceneSuccess();
            });
         
        }

        private void Update()
        {
            //测试 f 键外出拍照之后回来可以刷新视野
            if (Input.GetKeyDown(KeyCode.F))
                ResetMyhome();
        }
    }
}
