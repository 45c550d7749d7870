/*
 * Fills a wire with pigeons at Start and relays fly-away requests to them. SpawnPigeons clones the
 * child seed pigeon once per slot onto distinct touch points, initializes each clone and marks its
 * perch, then destroys the seed. MakePigeonsFlyAway later calls TriggerFlyAway on each clone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace App.Game.Actions.Concrete
{
    public class PigeonsOnWireController : MonoBehaviour
    {
        [SerializeField, Range(1, 10)]
        protected int m_NumberOfPigeons = 3;

        [NonSerialized]
        protected PigeonOnWire m_PigeonSeed;
        protected PigeonOnWire PigeonSeed
        {
            get
            {
                m_PigeonSeed = m_PigeonSeed ?? this.GetComponentInChildren<PigeonOnWire>();
                return m_PigeonSeed;
            }
        }

        [NonSerialized]
        protected PigeonOnWire[] m_Pigeons;
        protected PigeonOnWire[] Pigeons
        {
            get
            {
                // Sized from m_NumberOfPigeons on first read and filled by SpawnPigeons.
                m_Pigeons = m_Pigeons ?? new PigeonOnWire[m_NumberOfPigeons];
                return m_Pigeons;
            }
        }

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
        protected PigeonWireTouchPoint[] m_TouchPoints;
        protected PigeonWireTouchPoint[] TouchPoints
        {
            get
            {
                // Found under this object's parent, where the drawer creates them in its Awake,
                // which runs before this Start.
                m_TouchPoints = m_TouchPoints ?? this.Transform.parent.GetComponentsInChildren<PigeonWireTouchPoint>();
                return m_TouchPoints;
            }
        }

        protected void Start()
        {
            this.SpawnPigeons();
        }

        public void MakePigeonsFlyAway()
        {
            foreach (var pigeon in this.Pigeons)
                pigeon.TriggerFlyAway();
        }

        protected void SpawnPigeons()
        {
            // Only odd interior indices are offered. Example: 20 joints give 1, 3, ..., 17, which
            // is nine perches, and each pick removes its perch, so m_NumberOfPigeons must not
            // exceed that count.
            var availableTouchPoints = new List<PigeonWireTouchPoint>();

            // Grab every other touch point (ignore the ends)
            for (int i = 1; i < this.TouchPoints.Length - 1; i += 2)
                availableTouchPoints.Add(this.TouchPoints[i]);

            // Spawn pigeons
            for (int i = 0; i < this.Pigeons.Length; i++)
            {
                // Instantiate
                var pigeon = Instantiate(this.PigeonSeed);

                // Get a random touch point
                var randomIndex = UnityEngine.Random.Range(0, availableTouchPoints.Count);
                var touchPoint = availableTouchPoints[randomIndex];

                // Parenting comes before Initialize, which reads the perch from the parent and
                // stores the resulting local rotation as facing right.
                pigeon.Transform.parent = touchPoint.Transform;

                // Pigeons are at a little above 0 because we don't
                // care about depth in unity space, but we do so they
                // aren't on the same z plane as the wires
                pigeon.Transform.localPosition = new Vector3(0, 0, this.PigeonSeed.Transform.position.z);
                pigeon.name = this.PigeonSeed.name;

                pigeon.Initialize();
                // Marks the perch so landing pigeons treat it as taken.
                touchPoint.IsPigeonsPerch = true;
                this.Pigeons[i] = pigeon;

                //  No sitting on the same perch
                availableTouchPoints.Remove(touchPoint);
            }

            // Delete seed pigeon
            Destroy(PigeonSeed.gameObject);
        }
    }
}
