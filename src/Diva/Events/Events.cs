/*
 * Declares delegate types only, with no events, fields or calls, for listeners and senders
 * elsewhere to share as signatures. The plain handlers are named after their parameter types. The
 * generic ones in the ID region add a leading T for what the event concerns. Another group leads
 * with a RenderResourceHandle, the SteamVR group passes the input source, and the variant region
 * repeats some generic shapes with a concrete TransferFunctionType in place of Enum. A method can
 * subscribe to any delegate whose parameter list it matches, but delegate types with identical
 * signatures are still distinct and their instances can't be assigned to one another.
 */
using Valve.VR;
using Diva.Scene;
using Diva.Volume;
using Diva.Interface;
using Diva.Utilities;
using Diva.Communication;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Diva.Events
{
    /// <summary>
    /// Takes no arguments, so a listener learns only that the event happened; any state it needs
    /// must be read from elsewhere.
    /// </summary>
    public delegate void NoParametersEventHandler();

    /// <summary>
    /// T appears in no parameter; each closed type such as NoParametersEventHandler&lt;int&gt; is
    /// its own delegate type, and any parameterless void method converts to every one of them.
    /// </summary>
    public delegate void NoParametersEventHandler<T>();


    #region GenericEventHandlers

    public delegate void BoolEventHandler(bool value);

    public delegate void ColorEventHandler(Color color);

    /// <summary>
    /// The Color[] is passed as a reference, so every subscriber sees, and can change, the sender's
    /// own array rather than a copy.
    /// </summary>
    public delegate void ColorsEventHandler(Color[] color);

    /// <summary>
    /// Any enum value arrives boxed as System.Enum; a listener recovers the concrete enum with a
    /// type test or cast before using it.
    /// </summary>
    public delegate void EnumEventHandler(Enum type);

    public delegate void EnumEnumEventHandler(Enum enum1, Enum enum2);

    public delegate void FloatEventHandler(float value);

    public delegate void FloatFloatEventHandler(float float1, float float2);

    public delegate void IntEventHandler(int value);

    public delegate void IntColorEventHandler(int value, Color color);

    public delegate void IntFloatEventHandler(int iso_value, float feature_value);

    public delegate void IntVector3EventHandler(int index, Vector3 value);

    public delegate void IntIntEventHandler(int int1, int int2);

    /// <summary>
    /// Value types passed here are boxed, and the listener must cast back to the exact type the
    /// sender passed.
    /// </summary>
    public delegate void ObjectEventHandler(object value);

    public delegate void StringEventHandler(string value);

    public delegate void StringsEventHandler(string[] value1);

    /// <summary>
    /// Has the same parameter list as OpenFileEventHandler further down, yet the two are distinct
    /// types: an instance of one can't be assigned to the other, though one method can be
    /// subscribed to both.
    /// </summary>
    public delegate void StringsObjectsEventHandler(string[] value1, object[] value2);

    public delegate void StringsStringEventHandler(string[] value1, string value2);

    public delegate void UintBoolEventHandler(uint uint_value, bool bool_value);

    public delegate void UintColorEventHandler(uint value, Color color);

    public delegate void UintColorIntEnumEventHandler(uint uint_value, Color color, int int_value,
        Enum transfer_function_type);

    public delegate void UintColorsEventHandler(uint index, Color[] colors);

    public delegate void UintColorsEnumEventHandler(uint uint_value, Color[] colors, Enum transfer_function_type);

    public delegate void UintEnumEventHandler(uint value, Enum curve_type);

    public delegate void UintFloatEventHandler(uint uint_value, float float_value1);

    public delegate void UintFloatFloatEventHandler(uint uint_value, float float_value1, float float_value2);

    public delegate void UintFloatBoolEventHandler(uint uint_value, float float_value, bool bool_value);

    public delegate void UintFloatIntEventHandler(uint uint_value, float float_value, int int_value);

    public delegate void UintIntColorEventHandler(uint uint1, int int1, Color color);

    public delegate void UintUintColorEnumEventHandler(uint uint_value1, uint uint_value2, Color color,
        Enum transfer_function_type);

    public delegate void UintUintEventHandler(uint value1, uint value2);

    public delegate void UintUintColorEventHandler(uint index1, uint index2, Color color);

    public delegate void UintUintFloatBoolEventHandler(uint uint_value1, uint uint_value2, float float_value,
        bool bool_value);

    public delegate void UintUintFloatEnumEventHandler(uint uint_value1, uint uint_value2, float float_value,
        Enum transfer_function_type);

    public delegate void UintUintFloatEventHandler(uint index1, uint index2, float value);

    public delegate void UintUintFloatIntEventHandler(uint uint_value1, uint uint_value2, float float_value,
        int int_value);

    public delegate void UintUintIntEnumEventHandler(uint uint_value1, uint uint_value2, int int_value,
        Enum transfer_function_type);

    public delegate void UintUintIntEventHandler(uint uint1, uint uint2, int int1);

    /// <summary>
    /// Same parameters as UintUintIntEventHandler above, only the names differ, so a method fitting
    /// one fits the other.
    /// </summary>
    public delegate void UintUinIntEventHandler(uint blob_index, uint point_index, int iso_value);

    public delegate void Vector3EventHandler(Vector3 value);

    /// <summary>
    /// Adds a leading uint to the IntFloatEventHandler shape, keeping int before float.
    /// </summary>
    public delegate void UintIntFloatEventHandler(uint blob_index, int iso_value, float feature_value);

    #endregion



    #region VolumeHandleEventHandlers

    public delegate void GameObjectEventHandler(GameObject gameobject);

    public delegate void UintEventHandler(uint value);

    public delegate void RenderResourceHandleEventHandler(RenderResourceHandle render_resource_handle);

    public delegate void RenderResourceHandleUintEventHandler(RenderResourceHandle render_resource_handle, uint value);

    public delegate void RenderResourceHandleEnumObjectEventHandler(RenderResourceHandle render_resource_handle, Enum enum1);

    public delegate void RenderResourceHandleObjectEventHandler(RenderResourceHandle render_resource_handle, object value);

    public delegate void RenderResourceHandleObjectObjectEventHandler(RenderResourceHandle render_resource_handle,
        object value1, object value2);

    #endregion



    #region IDEventHandlers

    /// <summary>
    /// Apart from this one, every generic delegate in this region is the plain delegate of the same
    /// name with a leading T added; the two can share a name because their arity differs, and T is
    /// unconstrained, so it may be any value or reference type.
    /// </summary>
    public delegate void GenericEventHandler<T>(T id);

    public delegate void ObjectEventHandler<T>(T id, object value);

    public delegate void BoolEventHandler<T>(T id, bool value);

    public delegate void ColorsEventHandler<T>(T id, Color[] colors);

    public delegate void EnumEnumEventHandler<T>(T id, Enum enum1, Enum enum2);

    public delegate void EnumEventHandler<T>(T id, Enum type);

    public delegate void FloatEventHandler<T>(T id, float value);

    public delegate void FloatFloatEventHandler<T>(T id, float float1, float float2);

    public delegate void IntEventHandler<T>(T id, int value);

    public delegate void IntColorEventHandler<T>(T id, int value, Color color);

    public delegate void IntFloatEventHandler<T>(T volume, int iso_value, float feature_value);

    public delegate void IntIntEventHandler<T>(T id, int int1, int int2);

    public delegate void IntVector3EventHandler<T>(T id, int index, Vector3 value);

    public delegate void StringEventHandler<T>(T id, string value);

    public delegate void UintEventHandler<T>(T id, uint value);

    public delegate void UintBoolEventHandler<T>(T id, uint uint_value, bool bool_value);

    public delegate void UintColorEventHandler<T>(T id, uint value, Color color);

    public delegate void UintColorIntEnumEventHandler<T>(T id, uint uint_value, Color color, int int_value,
        Enum transfer_function_type);

    public delegate void UintColorsEventHandler<T>(T id, uint index, Color[] colors);

    public delegate void UintColorsEnumEventHandler<T>(T id, uint uint_value, Color[] colors, Enum transfer_function_type);

    public delegate void UintEnumEventHandler<T>(T id, uint value, Enum curve_type);

    public delegate void UintFloatEventHandler<T>(T id, uint uint_value, float float_value1);

    public delegate void UintFloatFloatEventHandler<T>(T volume, uint blob_index, float radius_x, float radius_y);

    public delegate void UintFloatIntEventHandler<T>(T id, uint uint_value, float float_value, int int_value);

    public delegate void UintIntColorEventHandler<T>(T id, uint uint1, int int1, Color color);

    public delegate void UintUintColorEnumEventHandler<T>(T id, uint uint_value1, uint uint_value2, Color color,
        Enum transfer_function_type);

    public delegate void UintUintEventHandler<T>(T id, uint value1, uint value2);

    public delegate void UintUintColorEventHandler<T>(T id, uint index1, uint index2, Color color);

    public delegate void UintUintFloatBoolEventHandler<T>(T id, uint uint_value1, uint uint_value2, float float_value,
        bool bool_value);

    public delegate void UintUintFloatEnumEventHandler<T>(T id, uint uint_value1, uint uint_value2, float float_value,
        Enum transfer_function_type);

    public delegate void UintUintFloatEventHandler<T>(T id, uint index1, uint index2, float value);

    public delegate void UintUintFloatIntEventHandler<T>(T id, uint uint_value1, uint uint_value2, float float_value,
        int int_value);

    public delegate void UintUintIntEnumEventHandler<T>(T id, uint uint_value1, uint uint_value2, int int_value,
        Enum transfer_function_type);

    public delegate void UintUintIntEventHandler<T>(T id, uint uint1, uint uint2, int int1);

    public delegate void Vector3EventHandler<T>(T id, Vector3 value);

    /// <summary>
    /// Texture2D is a Unity object reference, so all listeners share the sender's texture; the
    /// generic form below adds the leading T.
    /// </summary>
    public delegate void UintTexture2DFloatFloatEventHandler(uint uint_value, Texture2D texture, float float_value1,
        float float_value2);

    public delegate void UintTexture2DFloatFloatEventHandler<T>(T id, uint uint_value, Texture2D texture,
        float float_value1, float float_value2);

    public delegate void UintUinIntEventHandler<T>(T volume, uint blob_index, uint point_index, int iso_value);

    public delegate void UintIntFloatEventHandler<T>(T volume, uint blob_index, int iso_value, float feature_value);

    #endregion


    public delegate void SaveFileEventHandler(string path, Enum type);

    public delegate void OnVolumeChannelPointerClickedEventHandler(PointerEventData event_data, uint channel);

    public delegate void OpenFileEventHandler(string[] paths, object[] object_paths);

    /// <summary>
    /// Takes the concrete FeatureFormat enum, so listeners need no cast, unlike the Enum-typed
    /// delegates.
    /// </summary>
    public delegate void SaveFeatureHandler(string path, FeatureFormat format);

    #region Channel

    public delegate void ToggleFeatureHandler(FeatureType feature, bool value);

    #endregion

    #region Volume

    /// <summary>
    /// Volume Data Event
    /// </summary>
    /// <param name="volume_data"></param>
    public delegate void VolumeDataEventHandler(VolumeData volume_data);

    #endregion

    #region SteamVR

    /// <summary>
    /// SteamVR_Input_Sources tells listeners which hand or device raised the input; most SteamVR
    /// delegates here put it first, while VolumeMenuCallback puts it second and
    /// ServerConnectionHandler lacks it.
    /// </summary>
    public delegate void ControllerTrackpadEventHandler(SteamVR_Input_Sources steam_vr_input_source,
        CollisionParameters collision_parameters,
        TrackpadPosition trackpad_position);

    public delegate void ControllerCollisionEventHandler(SteamVR_Input_Sources steam_vr_input_source,
        CollisionParameters collision_parameters);

    public delegate void ControllerEventHandler(SteamVR_Input_Sources steam_vr_input_source);

    public delegate void ButtonTriggerEventHandler(SteamVR_Input_Sources steam_vr_input_source,
        Transform controller_transform, ButtonTrigger button_trigger);

    /// <summary>
    /// The only delegate here with a return value; when several methods are subscribed, invoking it
    /// runs them all and returns just the last one's int.
    /// </summary>
    public delegate int StateEventHandler(SteamVR_Input_Sources steam_vr_input_source,
        RenderResourceHandle render_resource_handle, object parameters, ControllerState controller_state);

    public delegate void VolumeMenuCallback(RenderResourceHandle render_resource_handle,
        SteamVR_Input_Sources steam_vr_input_source, Transform controller_transform);

    public delegate void ServerConnectionHandler(Connection server_info);



    #endregion

    #region VolumeIdentifierEventHandlers

    /// <summary>
    /// Written Volume.Volume because, inside namespace Diva, a bare Volume resolves to the
    /// Diva.Volume namespace before the file's using directives are searched.
    /// </summary>
    public delegate void VolumeEventHandler(Volume.Volume volume);

    public delegate void VolumeUintEventHandler(Volume.Volume volume, uint value);

    #endregion

    #region VariantEventHandlers

    /// <summary>
    /// Typed twin of UintColorsEnumEventHandler; because TransferFunctionType to Enum is a boxing,
    /// not a reference, conversion, a method taking Enum cannot be subscribed here directly.
    /// </summary>
    public delegate void ColormapChangeEventHandler(uint channel, Color[] colormap, TransferFunctionType transfer_function_type);

    public delegate void ColormapChangeEventHandler<T>(T volume, uint channel, Color[] colormap, TransferFunctionType transfer_function_type);

    /// <summary>
    /// Same parameter list as UintFloatEventHandler; a method matching one binds to both, but the
    /// delegate instances are not interchangeable.
    /// </summary>
    public delegate void ChannelAlphaChangeEventHandler(uint channel, float alpha);

    public delegate void ChannelAlphaChangeEventHandler<T>(T volume, uint channel, float alpha);

    /// <summary>
    /// Matches UintUintEventHandler's parameter list in the same way.
    /// </summary>
    public delegate void ControlPointDeletionEventHandler(uint channel, uint point_index);

    public delegate void ControlPointDeletionEventHandler<T>(T volume, uint channel, uint point_index);

    /// <summary>
    /// Typed twin of UintUintFloatEnumEventHandler, with TransferFunctionType in place of Enum.
    /// </summary>
    public delegate void EmissionControlPointChangeOpacityEventHandler(uint channel, uint point_index, float delta,
        TransferFunctionType transfer_function_type);

    public delegate void EmissionControlPointChangeOpacityEventHandler<T>(T volume, uint channel, uint point_index,
        float delta, TransferFunctionType transfer_function_type);

    /// <summary>
    /// Typed twin of UintUintIntEnumEventHandler.
    /// </summary>
    public delegate void EmissionControlPointChangeEventHandler(uint channel, uint point_index, int iso_value,
        TransferFunctionType transfer_function_type);

    public delegate void EmissionControlPointChangeEventHandler<T>(T volume, uint channel, uint point_index, int iso_value,
        TransferFunctionType transfer_function_type);

    /// <summary>
    /// Unlike its neighbours this carries no point index, so it matches
    /// UintColorIntEnumEventHandler's shape with the enum made concrete.
    /// </summary>
    public delegate void EmissionControlPointAdditionEventHandler(uint channel, Color color, int iso_value,
        TransferFunctionType transfer_function_type);

    public delegate void EmissionControlPointAdditionEventHandler<T>(T volume, uint channel, Color color, int iso_value,
        TransferFunctionType transfer_function_type);

    /// <summary>
    /// Typed twin of UintUintColorEnumEventHandler; each generic form in this region adds a leading
    /// T volume, as the ID region does.
    /// </summary>
    public delegate void EmissionControlPointColorChangeEventHandler(uint channel, uint point_index, Color color,
        TransferFunctionType transfer_function_type);

    public delegate void EmissionControlPointColorChangeEventHandler<T>(T volume, uint channel, uint point_index, Color color,
        TransferFunctionType transfer_function_type);



    #endregion
}
