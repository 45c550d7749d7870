/*
 * Defines a ScriptableObject asset that stores three strings identifying a resource: its asset
 * GUID, asset path and resource path. It also defines an attribute carrying a Type, meant to limit
 * which resources a ResourceReference field lists. The getters return the serialized fields
 * directly, so they report whatever was saved with the asset.
 */
using System;
using UnityEngine;

namespace TalveLio
{
    /// <summary>An attribute that can be applied to a <see cref="ResourceReference"/> instance and it will only display account Resource types that match the set type.</summary>
    public class ResourceReferenceTypeAttribute : Attribute
    {
        #region -- PROPERTIES ------------------------------------------------/

        /// <summary>The type of resource that can be referenced.</summary>
        public Type Type { get; protected set; }

        #endregion


        #region -- CONSTRUCTORS ----------------------------------------------/

        /// <summary>..ctor</summary>
        public ResourceReferenceTypeAttribute(Type type)
        {
            // The type is stored as given with no check, so null is accepted.
            Type = type;
        }

        #endregion
    }


    // ===================================================================


    /// <summary>An asset that references a resource by its guid, asset path and resource path.</summary>
    public class ResourceReference : ScriptableObject
    {
        #region -- PROPERTIES ------------------------------------------------/

        public string AssetGuid
        {
            get
            {
                return m_AssetGuid;
            }

            set
            {
                m_AssetGuid = value;
            }
        }

        public string AssetPath
        {
            get
            {
                return m_AssetPath;
            }

            set
            {
                m_AssetPath = value;
            }
        }

        public string ResourcePath
        {
            get
            {
                return m_ResourcePath;
            }

            set
            {
                m_ResourcePath = value;
            }
        }

        #endregion


        #region -- DATA ------------------------------------------------------/

        /// <summary>
        /// Serialized by Unity with the asset; the property getters return these fields directly.
        /// </summary>
        [UnityEngine.SerializeField] protected string m_AssetGuid;
        [UnityEngine.SerializeField] protected string m_AssetPath;
        [UnityEngine.SerializeField] protected string m_ResourcePath;

        #endregion
    }
}
