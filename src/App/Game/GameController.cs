/*
 * Runs the play scene by finding child components on first use and caching them. Start waits one
 * frame, then runs separate coroutines that set up the house and camera, show the home button
 * after a second, fade the music in and, on weak devices, cut animation, frame rate and shader
 * detail. While enabled, it hooks the mesh loader's unload callback so that low-memory devices
 * free unused assets. The home action blocks touch, fades the music out and navigates to the title
 * scene; touch returns when this scene finishes a transition.
 */
using UnityEngine;

namespace App.Game
{
    public class GameController : TalsaVio.BaseSceneController
    {
        /// <summary>
        /// Each cache below is filled on first read by its matching property and reused after that.
        /// </summary>
        [System.NonSerialized]
        protected Audio.AudioController m_AudioController;

        [System.NonSerialized]
        protected MusicController m_MusicController;

        [System.NonSerialized]
        protected Cameras.CameraController m_CameraController;

        [System.NonSerialized]
        protected TalsaVio.HomeButton m_HomeButton;

        [System.NonSerialized]
        protected Players.PlayerController m_PlayerController;

        [System.NonSerialized]
        protected WrapController m_WrapController;

        public Audio.AudioController AudioController
        {
            get
            {
                // Unity's overloaded null check is also true for a destroyed component, so a lost
                // cache is searched again among active children; if none is found, the property
                // returns null and every later read searches again.
                if (m_AudioController == null)
                {
                    m_AudioController = GetComponentInChildren<Audio.AudioController>();
                }
                return m_AudioController;
            }
        }

        public Cameras.CameraController CameraController
        {
            get
            {
                if (m_CameraController == null)
                {
                    m_CameraController = GetComponentInChildren<Cameras.CameraController>();
                }
                return m_CameraController;
            }
        }

        public MusicController MusicController
        {
            get
            {
                if (m_MusicController == null)
                {
                    m_MusicController = GetComponentInChildren<MusicController>();
                }
                return m_MusicController;
            }
        }

        public TalsaVio.HomeButton HomeButton
        {
            get
            {
                if (m_HomeButton == null)
                {
                    m_HomeButton = GetComponentInChildren<TalsaVio.HomeButton>();
                }
                return m_HomeButton;
            }
        }

        public Players.PlayerController PlayerController
        {
            get
            {
                if (m_PlayerController == null)
                {
                    m_PlayerController = GetComponentInChildren<Players.PlayerController>();
                }
                return m_PlayerController;
            }
        }

        public WrapController WrapController
        {
            get
            {
                if (m_WrapController == null)
                {
                    m_WrapController = GetComponentInChildren<WrapController>();
                }
                return m_WrapController;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            ReceiveTouches = true;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Guarded because the loader instance may be missing; the assignment replaces any
            // earlier handler rather than adding to it.
            if (IxneTro.MeshLoader.Instance)
            {
                IxneTro.MeshLoader.Instance.OnUnloadUnusedAssets =
                    OnUnloadUnusedAssets;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Delegates built from the same method and target compare equal, so the hook is
            // cleared only while it is still this controller's, leaving a handler set by another
            // controller in place.
            if (IxneTro.MeshLoader.Instance &&
                IxneTro.MeshLoader.Instance.OnUnloadUnusedAssets ==
                new System.Func<YieldInstruction>(OnUnloadUnusedAssets))
            {
                IxneTro.MeshLoader.Instance.OnUnloadUnusedAssets = null;
            }
        }

        protected override void Start()
        {
            base.Start();

            // Started by name, so it can also be stopped by the same string.
            StartCoroutine("StartAsync");
        }

        private void HomeAction()
        {
            // Touch is blocked for the whole transition so no further taps reach the scene;
            // OnSceneDidTransitionIn and OnSceneDidTransitionOut turn it back on.
            if (PelneTra.TouchDispatcher.Instance)
            {
                PelneTra.TouchDispatcher.Instance.enabled = false;
            }

            if (MusicController)
            {
                MusicController.FadeOptions fadeOptions =
                    MusicController.FadeOptions.FadeOut;

                // Stops any fade already running, so two fades cannot fight over the volume.
                MusicController.StopAllCoroutines();
                MusicController.StartCoroutine(
                    MusicController.Fade(fadeOptions));
            }

            // The fade runs as a coroutine on the music controller, not on this object, so
            // navigation starts at once while the music fades.
            NavigateToScene("Title");
        }
        
        public override void OnSceneDidTransitionIn(
            CalterelNavigation.SceneController sceneController,
            CalterelNavigation.SceneTransition transition)
        {
            base.OnSceneDidTransitionIn(sceneController, transition);

            // The check limits the re-enable to transitions of this controller.
            if (sceneController == this)
            {
                if (PelneTra.TouchDispatcher.Instance)
                {
                    PelneTra.TouchDispatcher.Instance.enabled = true;
                }
            }
        }

        public override void OnSceneDidTransitionOut(
            CalterelNavigation.SceneController sceneController,
            CalterelNavigation.SceneTransition transition)
        {
            base.OnSceneDidTransitionOut(sceneController, transition);

            if (sceneController == this)
            {
                if (PelneTra.TouchDispatcher.Instance)
                {
                    PelneTra.TouchDispatcher.Instance.enabled = true;
                }
            }
        }

        private System.Collections.IEnumerator InitHomeButtonAsync()
        {
            // The button stays hidden for the first second, and its action is set before Show so
            // it is never visible without one.
            yield return new WaitForSeconds(1);

            HomeButton.Action = HomeAction;
            HomeButton.Show();
        }

        private System.Collections.IEnumerator InitPlayerAsync()
        {
            Actions.Concrete.HouseController houseController =
                GetComponentInChildren<Actions.Concrete.HouseController>();

            // Without a house, the coroutine ends and the camera is left as it is.
            if (!houseController)
            {
                yield break;
            }

            // Advance must come first, because the camera release below reads Flow.Current, which
            // is the step reached by this advance.
            houseController.Flow.Advance();
            houseController.Trap();
            houseController.FastForwardDone();

            Cameras.CameraController cameraController = CameraController;

            cameraController.Release(
                houseController.Flow.Current.CameraBlocking);

            cameraController.Idle();
        }

        private System.Collections.IEnumerator InitMusicAsync()
        {
            if (MusicController)
            {
                MusicController.FadeOptions fadeOptions =
                    MusicController.FadeOptions.FadeIn;

                // The volume is set to the fade's start value before the fade begins, so no frame
                // plays at the old level.
                MusicController.Source.volume = fadeOptions.Initial;

                MusicController.StopAllCoroutines();
                MusicController.StartCoroutine(
                    MusicController.Fade(fadeOptions));
            }

            yield break;
        }

        private System.Collections.IEnumerator StartAsync()
        {
            // Waiting one frame lets the other objects' Start methods run before the setup below
            // uses them.
            yield return null;

            // All four start in the same frame and none waits for another; only the home button
            // has its own delay.
            StartCoroutine("InitPlayerAsync");
            StartCoroutine("InitHomeButtonAsync");
            StartCoroutine("InitMusicAsync");
            StartCoroutine("OptimizeForDeviceAsync");
        }

        private YieldInstruction OnUnloadUnusedAssets()
        {
            // The coroutine is returned as a YieldInstruction so the loader can yield on it until
            // unloading is done; on devices that are not low on memory, it ends at once.
            return StartCoroutine("OnUnloadUnusedAssetsAsync");
        }

        // 190223 - as a post event of animations disapear, it caused a stop/go
        //          effect on low end devices (those with low memory capacities).
        //          to avoid that, we unload unused resources
        private System.Collections.IEnumerator OnUnloadUnusedAssetsAsync()
        {
            // Other devices keep their loaded assets and skip the cost of the unload.
            if (Game.IsLowMemoryDevice)
            {
                yield return Resources.UnloadUnusedAssets();
            }
        }

        private System.Collections.IEnumerator OptimizeForDeviceAsync()
        {
            // 190225 - preload animations that are going to be used
            if (IxneTro.MeshLoader.Instance && !Game.IsLowMemoryDevice)
            {
                // Inactive children are included, so animators of objects shown later are loaded
                // ahead too; the second argument, -10, is passed unchanged to the loader.
                foreach (IxneTro.MeshAnimator animator in
                    GetComponentsInChildren<IxneTro.MeshAnimator>(true))
                {
                    IxneTro.MeshLoader.Instance.Load(
                        animator.AnimationAssetPath,
                        -10);
                }
            }

            // Transform.Find returns null for a missing path, and each helper below then does
            // nothing, so a renamed child is skipped silently.
            if (Game.IsSlowDevice)
            {
                // pigeon wire
                DestroyGameObject(Transform.Find("Contents/Actions/PigeonWire"));

                // scene meshes
                DisableMeshAnimators(Transform.Find("Contents/Background"));
                DisableMeshAnimators(Transform.Find("Contents/Road"));
                DisableMeshAnimators(Transform.Find("Contents/Clouds"));

                DisableMeshAnimators(Transform.Find("Contents/Buildings"));
                DisableMeshAnimators(Transform.Find("Contents/Park"));
                DisableMeshAnimators(
                    Transform.Find("Contents/StreetFurniture"));

                // 180602 - set same frame rate as settings, because the game-
                //          loop is synchronized to the player's movement speed
                Application.targetFrameRate = 30;

                // 190221 - decrease visual quality to improve memory capacity
                Shader.globalMaximumLOD = 0;
                // The returned operation is not awaited, so this coroutine ends before the unload
                // finishes.
                Resources.UnloadUnusedAssets();
            }

            yield break;
        }

        private void DisableBehavioursOfType<T>(Transform transform)
            where T : Behaviour
        {
            if (transform != null)
            {
                foreach (T behaviour in transform.GetComponentsInChildren<T>(
                    true) )
                {
                    behaviour.enabled = false;
                }
            }
        }

        private void DisableBehaviour<T>(Transform transform)
            where T : Behaviour
        {
            T behaviour = transform ?
                transform.GetComponent<T>() :
                default(T);

            if (behaviour)
            {
                behaviour.enabled = false;
            }
        }

        private void DisableGameObject(Transform transform)
        {
            if (transform != null)
            {
                transform.gameObject.SetActive(false);
            }
        }

        private void DisableMeshAnimators(Transform transform)
        {
            // A null transform, for example from a failed Find, leaves everything unchanged.
            if (transform != null)
            {
                foreach (IxneTro.MeshAnimator animator in
                    transform.GetComponentsInChildren<
                        IxneTro.MeshAnimator>(true) )
                {
                    // Because && binds tighter than ||, an animator stays on if it is async, or
                    // its asset has more than one mesh, or it sits under a Flow. A non-async
                    // animator with a one-mesh asset outside any flow is turned off, but the same
                    // animator under a Flow stays on. Animators that meet the test are set enabled
                    // even if they were off before.
                    animator.enabled = animator.IsAsync ||
                        animator.AnimationAsset &&
                        animator.AnimationAsset.Meshes.Length > 1 ||
                        animator.GetComponentInParent<Flows.Flow>();
                }
            }
        }

        private void DestroyGameObject(Transform transform)
        {
            if (transform != null)
            {
                // Unity's Destroy takes effect at the end of the current frame, so the object and
                // its children still exist until then.
                Destroy(transform.gameObject);
            }
        }
    }
}
