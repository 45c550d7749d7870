using System;

namespace Newtonsoft.Json
{
    /// <summary>
    /// Specifies formatting options for the <see cref="JsonTextWriter"/>.
    /// </summary>
    public enum Formatting
    {
        /// <summary>
        /// No special formatting is applied. This is the default.
        /// </summary>
        None,
        /// <summary>
        /// Causes child objects to be indented according to the <see cref="JsonTextWriter.Indentation"/> and <see cref="JsonTextWriter.IndentChar"/> settings.
        /// </summary>
        Indented
    }

    /// <summary>
    /// Specifies how null value properties are handled during serialization and deserialization.
    /// </summary>
    public enum NullValueHandling
    {
        /// <summary>
        /// Include null value properties in serialization and deserialization.
        /// </summary>
        Include,
        /// <summary>
        /// Ignore null value properties during serialization and deserialization.
        /// </summary>
        Ignore
    }

    /// <summary>
    /// Specifies how default value properties are handled during serialization and deserialization.
    /// </summary>
    [Flags]
    public enum DefaultValueHandling
    {
        /// <summary>
        /// Include members where the member value is the same as the member's default value when serializing objects.
        /// Included members are written to JSON. Has no effect when deserializing.
        /// </summary>
        Include = 0,
        /// <summary>
        ///  Ignore members where the member value is the same as the member's default value when serializing objects
        /// so that is is not written to JSON.
        /// This option will ignore all default values (e.g. <c>null</c> for objects and nullable; <c>0</c> for integers,
        /// decimals and floating point numbers; and <c>false</c> for booleans). The default value ignored can be changed by
        /// <see cref="JsonPropertyAttribute.DefaultValueHandling"/>.
        /// </summary>
        Ignore = 1,
        /// <summary>
        ///  Members with a default value but no JSON will be set to their default value when deserializing.
        /// </summary>
        Populate = 2,
        /// <summary>
        /// Ignore members where the member value is the same as the member's default value when serializing objects
        /// and sets members to their default value when deserializing.
        /// </summary>
        IgnoreAndPopulate = Ignore | Populate
    }

    /// <summary>
    /// Specifies reference handling options for the <see cref="JsonSerializer"/>.
    /// Note that references cannot be preserved when a value is set via a non-default constructor such as types that implement <see cref="ISerializable"/>.
    /// </summary>
    [Flags]
    public enum PreserveReferencesHandling
    {
        /// <summary>
        /// Do not preserve references when serializing types.
        /// </summary>
        None = 0,
        /// <summary>
        /// Preserve references when serializing into a JSON object structure.
        /// </summary>
        Objects = 1,
        /// <summary>
        /// Preserve references when serializing into a JSON array structure.
        /// </summary>
        Arrays = 2,
        /// <summary>
        /// Preserve references when serializing.
        /// </summary>
        All = Arrays | Objects
    }

    /// <summary>
    /// Specifies reference loop handling options for the <see cref="JsonSerializer"/>.
    /// </summary>
    public enum ReferenceLoopHandling
    {
        /// <summary>
        /// Throw a <see cref="JsonSerializationException"/> when a loop is encountered.
        /// </summary>
        Error = 0,
        /// <summary>
        /// Ignore loop references and do not serialize.
        /// </summary>
        Ignore = 1,
        /// <summary>
        /// Serialize loop references.
        /// </summary>
        Serialize = 2
    }

    /// <summary>
    /// Indicating whether a property is required.
    /// </summary>
    public enum Required
    {
        /// <summary>
        /// The property is not required. The default state.
        /// </summary>
        Default = 0,
        /// <summary>
        /// The property must be defined in JSON but can be a null value.
        /// </summary>
        AllowNull = 1,
        /// <summary>
        /// The property must be defined in JSON and cannot be a null value.
        /// </summary>
        Always = 2
    }

    /// <summary>
    /// Represents the method that will be used to determine object's state for <see cref="JsonSerializer"/>.
    /// </summary>
    public enum MemberSerialization
    {
        /// <summary>
        /// All public members are serialized by default. Members can be excluded using <see cref="JsonIgnoreAttribute"/> or <see cref="NonSerializedAttribute"/>.
        /// This is the default member serialization mode.
        /// </summary>
        OptOut,
        /// <summary>
        /// Only members marked with <see cref="JsonPropertyAttribute"/> or <see cref="DataMemberAttribute"/> are serialized.
        /// This member serialization mode can also be set by marking the class with <see cref="DataContractAttribute"/>.
        /// </summary>
        OptIn
    }

    /// <summary>
    /// Specifies missing member handling options for the <see cref="JsonSerializer"/>.
    /// </summary>
    public enum MissingMemberHandling
    {
        /// <summary>
        /// Ignore a missing member and do not attempt to deserialize it.
        /// </summary>
        Ignore = 0,
        /// <summary>
        /// Throw a <see cref="JsonSerializationException"/> when a missing member is encountered during deserialization.
        /// </summary>
        Error = 1
    }

    /// <summary>
    /// Specifies how objects are created.
    /// </summary>
    public enum ObjectCreationHandling
    {
        /// <summary>
        /// Reuse existing objects, create new objects when needed.
        /// </summary>
        Auto = 0,
        /// <summary>
        /// Only reuse existing objects.
        /// </summary>
        Reuse = 1,
        /// <summary>
        /// Always create new objects.
        /// </summary>
        Replace = 2
    }

    /// <summary>
    /// Specifies how constructors are used when initializing objects during deserialization by the <see cref="JsonSerializer"/>.
    /// </summary>
    public enum ConstructorHandling
    {
        /// <summary>
        /// First attempt to use the public default constructor, then fall back to single paramatized constructor, then the non-public default constructor.
        /// </summary>
        Default = 0,
        /// <summary>
        /// Json.NET will use a non-public default constructor before falling back to a paramatized constructor.
        /// </summary>
        AllowNonPublicDefaultConstructor = 1
    }

    /// <summary>
    /// Specifies type name handling options for the <see cref="JsonSerializer"/>.
    /// </summary>
    [Flags]
    public enum TypeNameHandling
    {
        /// <summary>
        /// Do not include the .NET type name when serializing types.
        /// </summary>
        None = 0,
        /// <summary>
        /// Include the .NET type name when serializing into a JSON object structure.
        /// </summary>
        Objects = 1,
        /// <summary>
        /// Include the .NET type name when serializing into a JSON array structure.
        /// </summary>
        Arrays = 2,
        /// <summary>
        /// Include the .NET type name when the type of the object being serialized is not the same as its declared type.
        /// </summary>
        Auto = 4,
        /// <summary>
        /// Always include the .NET type name when serializing.
        /// </summary>
        All = Objects | Arrays
    }
}
