/*
 * Base for MonoBehaviours that a pool of type T hands out and takes back. The pool calls OnDepool
 * when it gives the object out and OnRepool before taking it back, either directly or through the
 * untyped IComponentPoolElement interface. Between those two calls, Pool holds the owning pool. If
 * the object is destroyed while still handed out, OnDestroy asks that pool to clean it up.
 */
using System;
using UnityEngine;


namespace TalveLio
{
    public abstract class AbstractComponentPoolElement<T> : MonoBehaviour, IComponentPoolElement where T : Component, IComponentPool
    {
        #region -- PROPERTIES ------------------------------------------------/

        public T Pool
        {
            get
            {
                return m_Pool;
            }

            protected set
            {
                m_Pool = value;
            }
        }

        public Transform Transform
        {
            get
            {
                // Looked up on first access and cached in m_Transform, so later calls skip
                // GetComponent.
                m_Transform = m_Transform ?? GetComponent<Transform>();
                return m_Transform;
            }
        }

        #endregion


        #region -- DATA ------------------------------------------------------/

        [NonSerialized] private T m_Pool;
        [NonSerialized] private Transform m_Transform;

        // ---------------------------------------------------------------

        #endregion


        #region -- EVENTS ------------------------------------------------/

        /// <summary>Called by the source pool immediately after it was depooled.</summary>
        public virtual void OnDepool(T pool)
        {
            Pool = pool;
        }

        // ---------------------------------------------------------------

        /// <summary>Called by the source pool immediately before it was repooled.</summary>
        public virtual void OnRepool(T pool)
        {
            Pool = null;
        }

        // ---------------------------------------------------------------

        void IComponentPoolElement.OnDepool(IComponentPool pool)
        {
            // The untyped pool is cast with as, so a pool that is not a T reaches the typed
            // handler as null and leaves Pool null.
            OnDepool(pool as T);
        }

        // ---------------------------------------------------------------

        void IComponentPoolElement.OnRepool(IComponentPool pool)
        {
            OnRepool(pool as T);
        }

        // ---------------------------------------------------------------

        public virtual void OnDestroy()
        {
            // Pool is non-null only between depool and repool, so an element is reported to its
            // pool only if it is destroyed while handed out.
            if (Pool != null)
            {
                Pool.Cleanup(this);
            }
        }

        #endregion
    }
}
