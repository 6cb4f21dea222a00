/*
 * Base for UI elements whose state is mirrored to a native view through NativeScriptingManager. A
 * property setter calls SetProperty, which assigns only on change and then calls the PropertySet
 * hook, or by default OnPropertySet. That leads to SetNativeProperty and CallNative, which send
 * the element, the arguments and a method name. RecordUIEvent sends an event record, then
 * RecordState sends a snapshot of every bool, double, string, int and float property not marked
 * IgnoreState. Both records carry the hash code of the path that UpdatePath sets.
 */
using Synotec.Mobile.Native;
using Synotec.Mobile.UI.Native;
using Synotec.Mobile.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Synotec.Mobile.UI
{
    public abstract class VElement
    {
        private UIPath _path;

        /// <summary>
        /// Sent as the event parameter when RecordUIEvent gets null.
        /// </summary>
        protected const string NO_PARAM = "No Parameter";

        [IgnoreState]
        public UIPath UIPath
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
            }
        }

        /// <summary>
        /// eventName defaults to the calling member's name. Value-type parameters are passed as
        /// they are, other objects go as JSON from JavaScriptConversionHelper, and null becomes the
        /// NO_PARAM text.
        /// </summary>
        protected void RecordUIEvent<TParameter>(TParameter parameter, [System.Runtime.CompilerServices.CallerMemberName] string eventName = "UNKNOWN")
        {
            // Marked as an Event update, as opposed to the State update RecordState sends.
            var args = new PropertyUpdateArg()
            {
                hashCode = _path.HashCode,
                parameters = new Dictionary<string, string>(),
                updateType = PropertyUpdateType.Event
            };

            var argumentInfo = new UIControlStateEventInfo(this);
            argumentInfo.PropertyName = eventName;
            argumentInfo.ControlState = UIControlStateEventInfo.PropertyState.EventInvoked;

            if (parameter != null)
            {
                var eventArgType = parameter.GetType();
                // An int or bool is stored as it is. A string is a reference type, so it is
                // serialised like any other object.
                if (eventArgType.IsValueType)
                {
                    argumentInfo.Parameter = parameter;
                }
                else
                {
                    argumentInfo.Parameter = JavaScriptConversionHelper.SerialiseObject(parameter);
                }
            }
            else
            {
                argumentInfo.Parameter = NO_PARAM;
            }
            // The key is the numeric value of PropertyUpdateArgName.Value written as text.
            args.parameters[((int)PropertyUpdateArgName.Value).ToString()] = NativeScriptingManager.CreatePropertyUpdateValue(PropertyUpdateType.Event, argumentInfo);
            NativeScriptingManager.Instance.InvokeNativeMethod(NativeMethods.ViewElement_SetProperty, args);

            // since, the state invoking a event, hence state has change, are sending the state back to native using Record State Method.
            RecordState();
        }

        public void RecordState()
        {
            // IsAssignableFrom needs an exact match for these five types, so an int property is
            // listed under int but not under double, and each property appears at most once.
            var properties = new List<Type>() { typeof(bool), typeof(double), typeof(string), typeof(int), typeof(float) }
                .SelectMany(type => VPropertyManager.GetPropertiesOfType(this, type));

            PropertyUpdateArg args = new PropertyUpdateArg()
            {
                hashCode = _path.HashCode,
                updateType = PropertyUpdateType.State,
                parameters = new Dictionary<string, string>()
            };

            UIControlStateEventInfo controlStateInfo = new UIControlStateEventInfo(this);
            controlStateInfo.ControlState = GetControlState(null);
            controlStateInfo.PropertyValuesStringified = new Dictionary<string, string>();

            // Properties marked IgnoreState, such as UIPath, Parent and Page, are left out of the
            // snapshot.
            foreach (var propertyInfo in properties.Where(a => IsStateProperty(a)))
            {
                // Convert.ToString formats numbers with the current culture.
                controlStateInfo.PropertyValuesStringified[propertyInfo.Name] = Convert.ToString(propertyInfo.GetValue(this));
            }

            args.parameters[((int)PropertyUpdateArgName.Value).ToString()] = JavaScriptConversionHelper.SerialiseObject(controlStateInfo);
            NativeScriptingManager.Instance.InvokeNativeMethod(NativeMethods.ViewElement_SetProperty, args);
        }

        /// <summary>
        /// Parent is assigned before the path is created, because the path is built by walking up
        /// through Parent.
        /// </summary>
        public virtual void UpdatePath(VElement parent)
        {
            Parent = parent;
            _path = UIPath.CreateRoot(this);
        }

        /// <summary>
        /// The element this one was placed in (its layout or page); UIPath walks up through it.
        /// </summary>
        [IgnoreState]
        public VElement Parent { get; set; }

        /// <summary>
        /// The page this element was attached with.
        /// </summary>
        [IgnoreState]
        public VPage Page { get; set; }

        /// <summary>
        /// The name of the property that holds this element on its page or layout.
        /// </summary>
        [IgnoreState]
        public string ScreenMappingName { get; set; }

        /// <summary>
        /// The runtime class name, so a VTabLayout gives "VTabLayout".
        /// </summary>
        [IgnoreState]
        public string ScreenMappingTypeString
        {
            get { return GetType().Name; }
        }

        /// <summary>
        /// Hook for property changes; when null they go straight to OnPropertySet.
        /// </summary>
        [IgnoreState]
        public Action<string, bool> PropertySet { get; set; }

        /// <summary>
        /// Passing true for skipNativeSetProperty makes this do nothing.
        /// </summary>
        protected void OnPropertySet(string propertyName, bool skipNativeSetProperty)
        {
            if (!skipNativeSetProperty)
                SetNativeProperty(propertyName);
        }

        /// <summary>
        /// Stores value in field when it differs (or when force is set) and passes the change on.
        /// Returns whether the field was set.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, bool force = false, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            // Assigning 5 over 5 returns false and sends nothing. Passing force assigns and
            // notifies even when the values are equal.
            if (!force && EqualityComparer<T>.Default.Equals(field, value))
                return false;

            // The field is written before the hook runs, so the hook and the native side read the
            // new value.
            field = value;
            (PropertySet ?? OnPropertySet)(propertyName, false);
            return true;
        }

        /// <summary>
        /// Pushes a property to native with no equality check, for values changed outside
        /// SetProperty.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            SetNativeProperty(propertyName);
        }

        protected void InvokeActionIfExists(Action action)
        {
            action?.Invoke();
        }

        protected void InvokeActionIfExists<T>(Action<T> action, T arg)
        {
            action?.Invoke(arg);
        }

        /// <summary>
        /// Only subclasses can set this, through the protected setter. VDynamicLayout reads it to
        /// decide whether edits are flagged.
        /// </summary>
        private bool _isAttached = false;

        [IgnoreState]
        public bool IsAttached
        {
            get
            {
                return _isAttached;
            }
            protected set
            {
                _isAttached = value;
            }
        }

        /// <summary>
        /// Does nothing and reports true, which subclasses may extend.
        /// </summary>
        public virtual bool UpdateUI()
        {
            return true;
        }

        protected virtual bool SetNativeProperty([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            // CallNative picks up this method's name as methodName, so a change to Text sends
            // [this, "Text", "SetNativeProperty"].
            return CallNative(new object[] { propertyName });
        }

        protected virtual bool CallNative(object[] parameters, [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // A null array is treated as no arguments, giving just [this, methodName].
            if (parameters == null)
                parameters = new object[0];

            // Two slots more than the arguments: the element goes first and the method name last,
            // with the arguments between them.
            var invokationParams = new object[parameters.Length + 2];
            invokationParams[0] = this;
            invokationParams[invokationParams.Length - 1] = methodName;

            Array.Copy(parameters, 0, invokationParams, 1, parameters.Length);

            NativeScriptingManager.Instance.CallNativeMethod(NativeMethods.ViewElement_CallMethod, invokationParams);
            return true;
        }

        public virtual void Detach()
        {
            // Detaches every element held in a VElement-typed property or an IEnumerable<VElement>
            // property.
            VPropertyManager.DetachAll(this);
        }

        /// <summary>
        /// Depth-first search: this element first, then each child of a VLayout in order,
        /// recursively. It returns the first instance of TVElement it finds, or null.
        /// </summary>
        public TVElement GetAs<TVElement>() where TVElement : VElement
        {
            var element = this as TVElement;
            if (element != null)
                return element;

            VLayout layoutElement = this as VLayout;
            if (layoutElement == null)
                return null;

            // Children here is VLayout's member, as seen through the VLayout reference.
            if (layoutElement.Children == null)
                return null;

            foreach (var childElement in layoutElement.Children)
            {
                element = childElement.GetAs<TVElement>();
                if (element != null)
                    return element;
            }
            return null;
        }

        private bool IsStateProperty(PropertyInfo property)
        {
            return property.GetCustomAttribute<IgnoreStateAttribute>() == null;
        }

        private UIControlStateEventInfo.PropertyState GetControlState(PropertyInfo property)
        {
            // Returns PropertyChanged whatever property is passed.
            return UIControlStateEventInfo.PropertyState.PropertyChanged;
        }
    }
}
