using System.Collections.Generic;
using System.Linq;

namespace Synotec.Mobile.UI.Native
{
    /// <summary>
    /// The native methods a V element reaches through NativeScriptingManager.
    /// </summary>
    public enum NativeMethods
    {
        ViewElement_SetProperty,
        ViewElement_CallMethod,
        ViewElement_UpdateDynamicChildren
    }

    public enum PropertyUpdateType
    {
        Normal,
        Event,
        State
    }

    /// <summary>
    /// Keys of PropertyUpdateArg.parameters, sent as their int value.
    /// </summary>
    public enum PropertyUpdateArgName
    {
        Value
    }

    /// <summary>
    /// One update for the element whose UIPath hash is hashCode.
    /// </summary>
    public class PropertyUpdateArg
    {
        public int hashCode;
        public PropertyUpdateType updateType;
        public Dictionary<string, string> parameters;

        /// <summary>
        /// The value as it is recorded: its update type, then the value as JSON.
        /// </summary>
        public static string CreatePropertyUpdateValue(PropertyUpdateType type, object value)
        {
            return type + ":" + Synotec.Mobile.Native.JavaScriptConversionHelper.SerialiseObject(value);
        }
    }

    /// <summary>
    /// The bridge from V elements to the native side. On the desktop the V elements drive their WPF
    /// controls themselves, so what comes here is what the app recorder keeps: element events and
    /// state, and the calls no V element handles itself.
    /// </summary>
    public class NativeScriptingManager
    {
        private static readonly NativeScriptingManager _instance = new NativeScriptingManager();

        public static NativeScriptingManager Instance
        {
            get { return _instance; }
        }

        public static string CreatePropertyUpdateValue(PropertyUpdateType type, object value)
        {
            return PropertyUpdateArg.CreatePropertyUpdateValue(type, value);
        }

        public void InvokeNativeMethod(NativeMethods method, PropertyUpdateArg args)
        {
            AppConfig.Recorder?.Record(method.ToString(), args.hashCode, args.parameters);
        }

        /// <summary>
        /// parameters are [element, arguments..., method name], as VElement.CallNative builds them.
        /// </summary>
        public void CallNativeMethod(NativeMethods method, object[] parameters)
        {
            var element = parameters.FirstOrDefault() as VElement;
            var values = new Dictionary<string, string>();
            for (int i = 1; i < parameters.Length; i++)
                values[(i - 1).ToString()] = System.Convert.ToString(parameters[i]);

            AppConfig.Recorder?.Record(method.ToString(), element?.UIPath?.HashCode ?? 0, values);
        }
    }
}
