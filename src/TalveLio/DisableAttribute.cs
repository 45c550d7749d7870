/*
 * Marks an inspector field with a disable callback, an indent level and a flag to hide the field
 * rather than just disable it, for an editor drawer to read.
 */
using System;
using UnityEngine;


namespace TalveLio
{
	/// <summary>Used by the EditorDisableAttributeDrawer to disable <see cref="SerializedProperty"/>s in the inspector.</summary>
	public class DisableAttribute : PropertyAttribute
	{
        #region -- DELEGATES -------------------------------------------------/

        /// <summary>The callback type definition.</summary>
        public delegate bool DisableCallback(UnityEngine.Object obj);

        #endregion

        #region -- PROPERTIES ------------------------------------------------/

        /// <summary>The disabled/enabled callback for this attribute.</summary>
        public DisableCallback IsDisabled { get; protected set; }

		/// <summary>Editor GUI padding before drawing the field. Eg: 1 = 14 spaces, 2 = 28 spaces, etc.</summary>
		public int Indent { get; protected set; }
		/// <summary>Hide when disabled.</summary>
		public bool HideWhenDisabled { get; protected set; }

		#endregion


		#region -- CONSRTRUCTORS -------------------------------------------/

		public DisableAttribute(Type type, string callbackMethodName, int indent = 0, bool hide = false)
		{
			Indent = indent;
			HideWhenDisabled = hide;
			System.Reflection.MethodInfo method = type != null && callbackMethodName != null ? type.GetMethod(callbackMethodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) : null;
			IsDisabled = method != null ? (DisableCallback)Delegate.CreateDelegate(typeof(DisableCallback), method, false) : null;
			IsDisabled = IsDisabled ?? DefaultIsDisabled;
		}
		
		/// <summary>
		/// Takes the same arguments as the first constructor with hide and indent in swapped order,
		/// so callers can pass hide without also giving indent; it forwards to that constructor.
		/// </summary>
		public DisableAttribute(Type type, string callbackMethodName, bool hide, int indent = 0)
		: this(type, callbackMethodName, indent, hide) { }

		/// <summary>
		/// Reports the field as enabled for any object passed.
		/// </summary>
		protected static bool DefaultIsDisabled(UnityEngine.Object obj) { return false; }

		#endregion
    }
}
