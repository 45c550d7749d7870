/*
 * Animates one pigeon through a perch, take-off, flight and landing cycle along a wire of touch
 * points. A fly-away request from Idle waits a random delay, frees the current perch, starts the
 * take-off clip and leaves the flight enumerator paused at its first yield. The animator's frame
 * callback resumes it when the take-off clip ends. The pigeon then reparents to the controller,
 * climbs, paces left and right, and after a timer lerps to a free touch point and plays the
 * landing clip, whose last frame returns it to Idle. State gates each step, and IsPigeonsPerch
 * flags on touch points are the occupancy record shared with other pigeons and the spawner.
 */
using System;
using System.Collections;
using UnityEngine;
using IxneTro;
using JalteTra;

namespace App.Game.Actions.Concrete
{
    public class PigeonOnWire : MonoBehaviour, IMeshAnimatorDelegate
    {
        [SerializeField]
        protected MeshAnimationAsset m_Idle;
        [SerializeField]
        protected MeshAnimationAsset m_TakeOff;
        [SerializeField]
        protected MeshAnimationAsset m_Land;
        [SerializeField]
        protected MeshAnimationAsset m_FlightLoop;
        [SerializeField]
        protected float m_ZPosition = -0.01f;

        public enum PigeonOnWireOrientation
        {
            Left,
            Right
        }

        public enum PigeonOnWireState
        {
            Idle,
            TakingOff,
            Flying,
            Landing
        }

        public void OnMeshAnimatorFrame(MeshAnimator animator)
        {
            // FlyAway sets Loop to -1 for the flight loop and Land sets it to 0 for the landing
            // clip, so the flight loop's last frame is ignored here and only the one-shot clips
            // advance state.
            if (animator.Loop != -1 && animator.CurrentFrame == animator.LastFrame)
            {
                // StartCoroutine gets the enumerator FlyAwayDelayed already advanced once, so
                // flight continues after the take-off start rather than restarting it.
                if (this.State == PigeonOnWireState.TakingOff)
                    StartCoroutine(this.FlyAwayCoroutine);
                else if (this.State == PigeonOnWireState.Landing)
                    this.ReturnToIdle();
            }
        }

        public void OnMeshAnimatorPlay(MeshAnimator animator)
        {}

        public void OnMeshAnimatorStop(MeshAnimator animator)
        {}

        [NonSerialized]
        protected Transform m_Transform;
        public Transform Transform
        {
            get
            {
                m_Transform = m_Transform ?? this.GetComponent<Transform>();
                return m_Transform;
            }
        }

        [NonSerialized]
        protected MeshAnimator m_MeshAnimator;
        protected MeshAnimator MeshAnimator
        {
            get
            {
                m_MeshAnimator = m_MeshAnimator ?? this.GetComponent<MeshAnimator>();
                return m_MeshAnimator;
            }
        }

        public PigeonOnWireOrientation Orientation { get; set; }
        protected PigeonOnWireState State { get; set; }
        protected IEnumerator FlyAwayCoroutine { get; set; }

        protected Quaternion RightOrientation { get; set; }
        protected Quaternion LeftOrientation { get; set; }
        [NonSerialized]
        protected PigeonsOnWireController m_PigeonsController;
        protected PigeonsOnWireController PigeonsController
        {
            get
            {
                // Cached on first read. That read happens in FlyAway while the pigeon is still a
                // child of its perch touch point, so three parents up is the object that holds the
                // TouchPoints container, and it is searched for the controller.
                m_PigeonsController = m_PigeonsController ?? this.Transform.parent.parent.parent.GetComponentInChildren<PigeonsOnWireController>();
                return m_PigeonsController;
            }
        }

        protected PigeonWireTouchPoint CurrentPerch { get; set; }
        [NonSerialized]
        protected PigeonWireTouchPoint[] m_TouchPoints;
        protected PigeonWireTouchPoint[] TouchPoints
        {
            get
            {
                // Cached on first read, which happens in Land after FlyAway has moved the pigeon
                // under the controller. The result is in hierarchy order, which Land relies on to
                // treat neighbouring indices as neighbouring perches.
                m_TouchPoints = m_TouchPoints ?? this.Transform.parent.parent.GetComponentsInChildren<PigeonWireTouchPoint>();
                return m_TouchPoints;
            }
        }

        [NonSerialized]
        protected PigeonPoop m_PigeonPoop;
        protected PigeonPoop PigeonPoop
        {
            get
            {
                m_PigeonPoop = m_PigeonPoop ?? this.GetComponentInChildren<PigeonPoop>();
                return m_PigeonPoop;
            }
        }

        [NonSerialized]
        protected AudioSet m_AudioSet;
        public AudioSet AudioSet
        {
            get
            {
                m_AudioSet = m_AudioSet ?? this.GetComponentInChildren<AudioSet>();
                return m_AudioSet;
            }
        }

        public void Initialize()
        {
            // The transform's starting rotation counts as facing right; facing left keeps its x
            // and z angles and sets the yaw to 180 degrees.
            Vector3 rotationAngles = this.Transform.localRotation.eulerAngles;
            this.RightOrientation = this.Transform.localRotation;
            this.LeftOrientation = Quaternion.Euler(rotationAngles.x, 180f ,rotationAngles.z);

            // Random.value above 0.5 picks left, giving about an even chance of either facing.
            if (UnityEngine.Random.value > 0.5f)
            {
                this.Transform.localRotation = this.LeftOrientation;
                this.Orientation = PigeonOnWireOrientation.Left;
            }
            else
            {
                this.Transform.localRotation = this.RightOrientation;
                this.Orientation = PigeonOnWireOrientation.Right;
            }

            this.State = PigeonOnWireState.Idle;
            // Registers for frame callbacks, which drive the take-off and landing transitions in
            // OnMeshAnimatorFrame.
            this.MeshAnimator.Delegate = this;
            this.FlyAwayCoroutine = this.FlyAway();
            // The pigeon must already sit under a touch point; without one, FlyAway does nothing
            // and the pigeon stays put.
            this.CurrentPerch = this.GetComponentInParent<PigeonWireTouchPoint>();
        }

        public void TriggerFlyAway()
        {
            // Only an idle pigeon reacts. Setting TakingOff at once turns repeat requests during
            // the 0 to 1 second delay into no-ops, and the random delay staggers a flock.
            if (this.State == PigeonOnWireState.Idle)
            {
                this.State = PigeonOnWireState.TakingOff;
                float delay = UnityEngine.Random.Range(0f, 1f);
                Invoke("FlyAwayDelayed", delay);
            }
        }

        protected void FlyAwayDelayed()
        {
            // A new enumerator is made for each flight. MoveNext runs it synchronously up to its
            // first yield, starting the take-off clip this frame, and the rest waits for
            // OnMeshAnimatorFrame.
            this.FlyAwayCoroutine = this.FlyAway();
            this.FlyAwayCoroutine.MoveNext();
            this.PigeonPoop.Poop();
        }

        protected IEnumerator FlyAway()
        {
            float speed = 1f;

            // Unity's object truth test: with no perch, no flight happens.
            if (this.CurrentPerch)
            {
                // Frees the perch so Land can choose it for any pigeon.
                this.CurrentPerch.IsPigeonsPerch = false;
                this.CurrentPerch = null;
                this.MeshAnimator.Animation = this.m_TakeOff;
                this.MeshAnimator.Play();
                AudioSet.Play("Fly");
                this.State = PigeonOnWireState.TakingOff;

                // Wait a frame so the animation can start
                yield return null;

                this.MeshAnimator.Loop = -1;
                this.MeshAnimator.Animation = this.m_FlightLoop;
                this.MeshAnimator.Play();
                this.State = PigeonOnWireState.Flying;
                // Reparenting off the touch point stops the pigeon from riding the wire as it
                // moves.
                this.Transform.parent = this.PigeonsController.Transform;

                // Wait a frame so the animator knows to use the new loop
                yield return null;

                // With speed 1 the pigeon climbs at 45 degrees, 1 unit per second on each axis in
                // its own space. Example: starting at y 2, the target lies between 2.5 and 3 and
                // is reached in about 0.5 to 1 second.
                Vector3 translation = new Vector3(speed, Mathf.Abs(speed));
                float maxAltitude = this.Transform.position.y + UnityEngine.Random.Range(0.5f, 1f);

                while (this.Transform.position.y < maxAltitude)
                {
                    this.Transform.Translate(translation * Time.deltaTime);
                    yield return null;
                }

                // Started by name so that LandingTimer can end the pacing with StopCoroutine of
                // the same name.
                this.StartCoroutine("FlyBackAndForth");
                this.StartCoroutine("LandingTimer");
            }
        }

        protected IEnumerator LandingTimer()
        {
            // After 2 to 4 seconds of pacing, the pigeon heads for a perch.
            float delay = UnityEngine.Random.Range(2f, 4f);
            yield return new WaitForSeconds(delay);
            this.StopCoroutine("FlyBackAndForth");
            this.StartCoroutine("Land");
        }

        protected IEnumerator FlyBackAndForth()
        {
            // Paces between startPosition.x plus and minus flightDistance, turning at each end;
            // the loop only ends when LandingTimer stops it.
            Vector3 startPosition = this.Transform.position;
            float flightDistance = UnityEngine.Random.Range(0.5f, 1f);
            float speed = UnityEngine.Random.Range(0.5f, 1f);

            while (true)
            {
                this.Transform.localRotation = this.RightOrientation;
                this.Orientation = PigeonOnWireOrientation.Right;

                while (this.Transform.position.x - startPosition.x < flightDistance)
                {
                    this.Transform.Translate(Vector3.right * speed * Time.deltaTime);
                    var position = this.Transform.position;
                    this.Transform.position = new Vector3(position.x, position.y, this.m_ZPosition);
                    yield return null;
                }

                this.Transform.localRotation = this.LeftOrientation;
                this.Orientation = PigeonOnWireOrientation.Left;

                // Translate moves along the object's own x axis, so the direction of this leg
                // comes from the rotation set just above.
                while (this.Transform.position.x - startPosition.x > -flightDistance)
                {
                    this.Transform.Translate(Vector3.right * speed * Time.deltaTime);
                    yield return null;
                }
            }
        }

        protected IEnumerator Land()
        {
            this.State = PigeonOnWireState.Landing;

            // Get touch points that aren't currently occupied
            var eligiblePerches = new System.Collections.Generic.List<PigeonWireTouchPoint>();
            // Both end joints are skipped. Joint i qualifies only if it and joint i-1 are both
            // free; for i 1, the clamp makes the neighbour index 1 itself. Example: with joints 3
            // and 4 free, joint 4 qualifies, and joint 3 also needs joint 2 free.
            for (int i=1; i<this.TouchPoints.Length-1; i++)
            {
                int clampedLastIndex = Mathf.Clamp(i-1, 1, this.TouchPoints.Length);

                if (this.TouchPoints[i].IsPigeonsPerch == false &&
                    this.TouchPoints[clampedLastIndex].IsPigeonsPerch == false)
                {
                    eligiblePerches.Add(this.TouchPoints[i]);
                }
            }

            // Transfer Pigeon's parenting
            var randomIndex = UnityEngine.Random.Range(0, eligiblePerches.Count);
            // Integer Random.Range excludes Count, so the pick is an existing entry whenever at
            // least one perch qualifies.
            this.CurrentPerch = eligiblePerches[randomIndex];
            // The perch is claimed before the flight there, so other landing pigeons skip it.
            this.CurrentPerch.IsPigeonsPerch = true;

            this.State = PigeonOnWireState.Landing;

            Vector3 start = this.Transform.position;
            float elapsed = 0f;
            float distance = Vector3.Distance(start, this.CurrentPerch.Transform.position);
            // Flight time scales with distance: a perch 2 units away gives 2 to 3 seconds.
            float duration = UnityEngine.Random.Range(1f, 1.5f) * distance;
            
            if (start.x < this.CurrentPerch.Transform.position.x)
            {
                this.Transform.localRotation = this.RightOrientation;
                this.Orientation = PigeonOnWireOrientation.Right;
            }
            else
            {
                this.Transform.localRotation = this.LeftOrientation;
                this.Orientation = PigeonOnWireOrientation.Left;
            }

            while (elapsed < duration)
            {
                float lerp = elapsed / duration;
                // The target is reread every frame, so the pigeon tracks a perch that moves with
                // the wire, while start stays fixed.
                Vector3 newPosition = Vector3.Lerp(start, this.CurrentPerch.Transform.position, lerp);
                this.Transform.position = newPosition;
                elapsed += Time.deltaTime;
                yield return null;
            }

            // The loop stops just short of lerp 1; reparenting with zero local x and y snaps the
            // pigeon onto the perch.
            this.Transform.parent = this.CurrentPerch.Transform;
            this.Transform.localPosition = new Vector3(0f, 0f, this.m_ZPosition);
            // Wait a frame so the Pigeon and TouchPoints come together
            yield return null;

            this.MeshAnimator.Animation = this.m_Land;
            // Loop 0 lets OnMeshAnimatorFrame see this clip's last frame and call ReturnToIdle.
            this.MeshAnimator.Loop = 0;
            this.MeshAnimator.Play();
        }

        protected void ReturnToIdle()
        {
            this.MeshAnimator.Animation = this.m_Idle;
            this.MeshAnimator.Jump(0);
            this.State = PigeonOnWireState.Idle;
        }
    }
}
