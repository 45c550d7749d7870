/*
 * Fades three global shader floats (overall, underground and player ambient intensity) and a cloud
 * material's colour over m_ChangeDuration seconds using coroutines. TurnOn and TurnOff run Fade,
 * which moves every intensity and the cloud colour together. The underground transitions run
 * TransitionUnderground, which moves the above-ground and underground intensities in opposite
 * directions. Each public entry point first stops any running coroutine, so only one fade writes
 * the fields at a time, and the new fade starts from whatever values the interrupted one left.
 */
using System.Collections;
using UnityEngine;

namespace SuperHero
{
    public class AmbientLightController : MonoBehaviour
    {
        #region -- ENUMS ---------------------------------------------------------/
        public enum FadeType
        {
            FadeIn,
            FadeOut
        }

        #endregion
        #region -- PROPERTIES ------------------------------------------------/

        /// <summary>
        /// Setting this updates the shader globals at once, but a running fade overwrites it on its
        /// next frame.
        /// </summary>
        public float Intensity
        {
            get
            {
                return m_Intensity;
            }

            set
            {
                m_Intensity = value;

                Apply();
            }
        }

        #endregion

        #region -- METHODS ------------------------------------------------/

        public void TurnOn()
        {
            // Without this, an earlier fade would keep writing the same fields every frame
            // alongside the new one.
            StopAllCoroutines();
            StartCoroutine(Fade(FadeType.FadeIn));
        }

        public void TurnOff()
        {
            StopAllCoroutines();
            StartCoroutine(Fade(FadeType.FadeOut));
        }

        public void TransitionToUnderground()
        {
            StopAllCoroutines();
            StartCoroutine(TransitionUnderground(FadeType.FadeIn));
        }

        public void TransitionFromUnderground()
        {
            StopAllCoroutines();
            StartCoroutine(TransitionUnderground(FadeType.FadeOut));
        }

        /// <summary>
        /// Pushes the three current field values to global shader properties shared by all
        /// materials.
        /// </summary>
        public void Apply()
        {
            Shader.SetGlobalFloat("_SUPERHERO_AMBIENT_INTENSITY", m_Intensity);
            Shader.SetGlobalFloat("_SUPERHERO_AMBIENT_UNDERGROUND_INTENSITY", m_IntensityUnderground);
            Shader.SetGlobalFloat("_SUPERHERO_AMBIENT_PLAYER_INTENSITY", m_IntensityPlayer);
        }

        /// <summary>
        /// Unity calls this when the component is reset in the editor; only the overall intensity
        /// returns to 1, while the other two keep their values.
        /// </summary>
        private void Reset()
        {
            m_Intensity = 1;

            Apply();
        }

        private void Start()
        {
            Apply();

            // This moves the scene toward the above-ground state: overall intensity toward
            // m_MaxAlpha and underground intensity toward m_MinAlpha.
            TransitionFromUnderground();
        }

        #endregion

        #region -- DATA ------------------------------------------------------/

        [SerializeField] protected float m_ChangeDuration;
        [SerializeField][Range(0, 1)] protected float m_MaxAlpha;
        [Range(0, 1)][SerializeField] protected float m_MinAlpha = 0f;

        //Underground Cloud Color
        [SerializeField] protected Material m_CloudMaterial;
        [SerializeField] protected Color m_PowerOnCloudColour;
        [SerializeField] protected Color m_PowerOffCloudColour;

        [SerializeField][Range(0, 2)] private float m_Intensity;
        [SerializeField][Range(0, 2)] private float m_IntensityUnderground = 0f;
        [SerializeField][Range(0, 2)] private float m_IntensityPlayer = 0f;
        #endregion

        #region -- ROUTINES ------------------------------------------------/

        protected IEnumerator Fade(FadeType type)
        {
            float elapsed = 0;
            float duration = m_ChangeDuration;

            float start = m_Intensity;
            float end;

            Color cloudStartColor;
            Color cloudEndColor;

            // FadeIn (used by TurnOn) heads for m_MinAlpha and the power-off colour; FadeOut (used
            // by TurnOff) heads for m_MaxAlpha and the power-on colour.
            if (type == FadeType.FadeIn)
            {
                end = m_MinAlpha;
                cloudStartColor = m_PowerOnCloudColour;
                cloudEndColor = m_PowerOffCloudColour;
            }
            else
            {
                end = m_MaxAlpha;
                cloudStartColor = m_PowerOffCloudColour;
                cloudEndColor = m_PowerOnCloudColour;
            }

            // If m_ChangeDuration is zero or negative, the loop never runs and the fields are set
            // straight to their end values.
            while (elapsed < duration)
            {
                // lerp is computed before elapsed grows, so the first frame shows the start
                // values; for example, duration 2, start 1, end 0 and elapsed 0.5 give lerp 0.25
                // and intensity 0.75.
                float lerp = (elapsed / duration);
                float lerpedIntensity = Mathf.Lerp(start, end, lerp);
                Color lerpedColor = Color.Lerp(cloudStartColor, cloudEndColor, lerp);

                m_CloudMaterial.color = lerpedColor;

                m_Intensity = lerpedIntensity;
                m_IntensityUnderground = lerpedIntensity;
                m_IntensityPlayer = lerpedIntensity;

                Apply();

                // Because deltaTime is added after each step, the last value inside the loop can
                // fall short of the end, and the assignments after the loop set the fields to it.
                elapsed += Time.deltaTime;

                yield return null;
            }

            m_CloudMaterial.color = cloudEndColor;
            m_Intensity = end;
            m_IntensityUnderground = end;
            m_IntensityPlayer = end;

            Apply();
        }

        protected IEnumerator TransitionUnderground(FadeType type)
        {
            float elapsed = 0;
            float duration = m_ChangeDuration;

            // Starting from the current values lets an interrupted fade continue from where it
            // stopped instead of jumping.
            float startAboveGround = m_Intensity;
            float startBelowGround = m_IntensityUnderground;
            float endAboveGround;
            float endBelowGround;

            // Going underground lowers the above-ground intensity to m_MinAlpha and raises the
            // underground one to m_MaxAlpha; coming up does the reverse, and m_IntensityPlayer is
            // left unchanged.
            if (type == FadeType.FadeIn)
            {
                endAboveGround = m_MinAlpha;
                endBelowGround = m_MaxAlpha;
            }
            else
            {
                endAboveGround = m_MaxAlpha;
                endBelowGround = m_MinAlpha;
            }

            while (elapsed < duration)
            {
                float lerp = (elapsed / duration);

                float lerpedIntensityAbove = Mathf.Lerp(startAboveGround, endAboveGround, lerp);
                float lerpedIntensityBelow = Mathf.Lerp(startBelowGround, endBelowGround, lerp);
                
                m_Intensity = lerpedIntensityAbove;
                m_IntensityUnderground = lerpedIntensityBelow;

                Apply();

                elapsed += Time.deltaTime;

                yield return null;
            }

            m_Intensity = endAboveGround;
            m_IntensityUnderground = endBelowGround;

            Apply();
        }
        #endregion
    }
}
