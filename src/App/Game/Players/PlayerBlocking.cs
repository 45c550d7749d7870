/*
 * The player's twin of CameraBlocking: the children "PlayerIn" and "PlayerOut" (created at this
 * object's position when missing) give the points the player is held at and released from, with z
 * kept at or below 0. It also holds the facings on entry and exit and the frames of the hit
 * animation at which the player is released (-1 for none).
 */
using UnityEngine;
using System;

namespace App.Game.Players
{
    public class PlayerBlocking : MonoBehaviour
    {
        [SerializeField] private PlayerBlockingDirection m_EnterDirection = PlayerBlockingDirection.Forward;
        [SerializeField] private PlayerBlockingDirection m_ExitDirection = PlayerBlockingDirection.Forward;
        [SerializeField] private int m_ExitFrame = -1;
        [SerializeField] private int m_EarlyExitFrame = -1;

        public PlayerBlockingDirection EnterDirection
        {
            get { return m_EnterDirection; }
        }
        public PlayerBlockingDirection ExitDirection
        {
            get { return m_ExitDirection; }
        }
        public int ExitFrame
        {
            get { return m_ExitFrame; }
        }
        public int EarlyExitFrame
        {
            get { return m_EarlyExitFrame; }
        }

        public Vector3 InPosition
        {
            get
            {
                var p = InTransform.position;
                p.z = p.z > 0 ? -p.z : p.z;
                return p;
            }
        }
        public Transform InTransform { get; protected set; }
        public Vector3 OutPosition
        {
            get
            {
                var p = OutTransform.position;
                p.z = p.z > 0 ? -p.z : p.z;
                return p;
            }
        }
        public Transform OutTransform { get; protected set; }

        public void Awake()
        {
            Setup();
        }

        public void Setup()
        {
            // Find blocking transforms
            InTransform = FindOrCreateTransform("PlayerIn");
            OutTransform = FindOrCreateTransform("PlayerOut");
        }

        Transform CreateTransform(String name)
        {
            // Create new game object
            var gameObject = new GameObject();
            gameObject.name = name;

            // Get transform
            var transform = gameObject.GetComponent<Transform>();

            // Setup transform
            transform.parent = GetComponent<Transform>();
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
            transform.position = GetComponent<Transform>().position;

            // Return transform
            return transform;
        }

        Transform FindTransform(String name)
        {
            return GetComponent<Transform>().Find(name);
        }

        Transform FindOrCreateTransform(String name)
        {
            var transform = FindTransform(name);
            if (transform == null)
            {
                transform = CreateTransform(name);
            }

            return transform;
        }
    }

}
