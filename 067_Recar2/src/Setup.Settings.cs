/*
 * Binds setup-dialog settings to members of objects. Value storages read and write a value in one
 * of three ways: through delegates, through compiled expression trees, or by reflection into one
 * member of a struct-typed property. SettingUtility builds these storages from lambda expressions
 * and discovers settings from SettingAttribute on public properties. Setting and RangeSetting
 * accept every value. RangeSetting also carries bounds and either keeps its value itself or
 * forwards it to delegates.
 */
using Dalledor.IPL.Primitives;
using Dalledor.Setup.Settings;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace Recar2
{
    /// <summary>
    /// Storage for one double member of an AreaF property. The override only defers to the base
    /// copy-modify-write, so this behaves exactly like StructSettingValueStorage&lt;AreaF,
    /// double&gt;.
    /// </summary>
    internal sealed class AreaSettingValueStorage : StructSettingValueStorage<AreaF, double>
    {
        public AreaSettingValueStorage(object instance, string propertyName, string propPropertyName)
            : base(instance, propertyName, propPropertyName) {
        }


        protected override AreaF CreateNewStruct(PropertyInfo pi, AreaF val, double value) {
            return base.CreateNewStruct(pi, val, value);
        }
    }

    /// <summary>
    /// Forwards reads and writes to delegates supplied by the caller and keeps no value of its own.
    /// </summary>
    internal sealed class GetAndSetSettingValueStorage<TValue> : ISettingValueStorage<TValue>
    {
        private readonly Func<TValue> _getter;
        private readonly Action<TValue> _setter;

        public GetAndSetSettingValueStorage(Func<TValue> getter, Action<TValue> setter) {
            _getter = getter;
            _setter = setter;
        }

        public object GetValue() {
            return _getter();
        }

        /// <summary>
        /// The untyped value is cast to TValue. A value of the wrong type throws
        /// InvalidCastException, and null throws when TValue is a non-nullable value type.
        /// </summary>
        public void SetValue(object value) {
            _setter((TValue)value);
        }

        public TValue Value {
            get { return (TValue)GetValue(); }
            set { this.SetValue(value); }
        }
    }

    /// <summary>
    /// Being a struct, a copy of Roi shares the same Points array with the original, because the
    /// array is a reference.
    /// </summary>
    public struct Roi
    {
        public System.Drawing.PointF[] Points { get; set; }
    }

    /// <summary>
    /// General-purpose setting whose default control is a label. ValidateValue rejects no value.
    /// </summary>
    public sealed class Setting<T> : BaseSetting<T>
	{
		public Setting(ISettingValueStorage<T> storage, string name, string displayName, SettingCategory category, bool advanced, T def)
			: base(storage, name, displayName, category, advanced, def) {
		}

		public Setting(string name, string displayName, SettingCategory category, bool advanced, T def)
			: base(name, displayName, category, advanced, def) {
		}

		public Setting(SettingMetadata<T> metadata)
			: base(metadata) {
		}

		protected override SettingControlOptions CreateDefaultSettingControlOptions() {
            return Dalledor.Setup.Controls.LabelSettingControl<T>.CreateSettingControlOptions();
        }

		public override bool ValidateValue(T value) {
			return true;
		}
	}

    /// <summary>
    /// Storage for one member, named by propPropertyName, of a struct-valued property, named by
    /// propertyName, on instance. Because T is a value type, writing takes a copy-modify-write:
    /// read the struct, change the member on a boxed copy, then assign the whole struct back.
    /// </summary>
    internal class StructSettingValueStorage<T, TValue> : ISettingValueStorage<TValue> where T : struct
    {
        private readonly object _instance;
        private readonly string _propPropertyName;
        private readonly PropertyInfo _pi;

        public StructSettingValueStorage(object instance, string propertyName, string propPropertyName) {
            Dalledor.Verify.Argument.IsNotNull(instance, nameof(instance));
            Dalledor.Verify.Argument.IsNeitherNullNorEmpty(propertyName, nameof(propertyName));
            Dalledor.Verify.Argument.IsNeitherNullNorEmpty(propPropertyName, nameof(propPropertyName));

            _instance = instance;
            _propPropertyName = propPropertyName;

            // GetProperty finds public properties by name on the runtime type. The check requires
            // the declared type to be exactly T.
            _pi = _instance.GetType().GetProperty(propertyName);
            Dalledor.Verify.Argument.IsTrue(_pi.PropertyType == typeof(T), nameof(propertyName));
        }

        /// <summary>
        /// Reads the outer struct, then looks up the inner member by name on the struct's runtime
        /// type. The value is returned boxed.
        /// </summary>
        public object GetValue() {
            var val = _pi.GetValue(_instance);
            return val.GetType().GetProperty(_propPropertyName).GetValue(val);
        }

        /// <summary>
        /// Example: for outer property A and inner member B, SetValue(v) reads A, sets B to v on a
        /// boxed copy, and assigns that copy back to A. Without the final assignment, instance
        /// would keep the old struct.
        /// </summary>
        public void SetValue(object value) {
            var val = (T)_pi.GetValue(_instance);
            var piVal = val.GetType().GetProperty(_propPropertyName);
            var newRoi = this.CreateNewStruct(piVal, val, (TValue)value);
            _pi.SetValue(_instance, newRoi);
        }

        /// <summary>
        /// The struct is boxed once into oval, so PropertyInfo.SetValue changes that box. Passing
        /// val directly would box a fresh copy and the change would be lost.
        /// </summary>
        protected virtual T CreateNewStruct(PropertyInfo pi, T val, TValue value) {
            object oval = val;
            pi.SetValue(oval, value);
            return (T)oval;
        }

        public TValue Value {
            get { return (TValue)GetValue(); }
            set { this.SetValue(value); }
        }
    }

    /// <summary>
    /// Builds value storages from lambdas or delegates, and discovers the settings that properties
    /// declare by attribute.
    /// </summary>
    internal static class SettingUtility
	{
		private static readonly Dalledor.Diagnostics.Logs.ILog Log = Dalledor.Diagnostics.Logs.LogManager.GetLog(typeof(SettingUtility));

		/// <summary>
		/// Takes a lambda such as x =&gt; x.Member and closes over instance as a constant. It
		/// compiles a parameterless getter and a one-argument setter that assigns the member, so
		/// both act on the live instance. The lambda body must be a plain member access; a body
		/// with a conversion fails the MemberExpression cast. A member that is neither property nor
		/// field throws ArgumentException.
		/// </summary>
		public static ISettingValueStorage<TProperty> CreateStorage<TObject, TProperty>(TObject instance, Expression<Func<TObject, TProperty>> memberExpression) where TObject : class {
			Dalledor.Verify.Argument.IsNotNull(instance, nameof(instance));
			Dalledor.Verify.Argument.IsNotNull(memberExpression, nameof(memberExpression));

			var memberInfo = ((MemberExpression)memberExpression.Body).Member;
			Expression expression;

			if (memberInfo is PropertyInfo pi)
				expression = Expression.Property(Expression.Constant(instance), pi);
			else if (memberInfo is FieldInfo fi)
				expression = Expression.Field(Expression.Constant(instance), fi);
			else
				throw new ArgumentException();

			var atst = Expression.Parameter(typeof(TProperty));

			var getter = Expression.Lambda<Func<TProperty>>(expression).Compile();
			// The setter lambda's body assigns its single parameter to the member. Building the
			// assignment fails for a read-only property.
			var setter = Expression.Lambda<Action<TProperty>>(Expression.Assign(expression, atst), atst).Compile();

			return new VirtualSettingStorage<TProperty>(getter, setter);
		}

        /// <summary>
        /// Wraps the two delegates in GetAndSetSettingValueStorage. Unlike the expression-based
        /// overload, the result is typed only as the untyped ISettingValueStorage.
        /// </summary>
        public static ISettingValueStorage CreateStorage<T>(Func<T> getter, Action<T> setter) {
            Dalledor.Verify.Argument.IsNotNull(getter, nameof(getter));
            Dalledor.Verify.Argument.IsNotNull(setter, nameof(setter));

            return new GetAndSetSettingValueStorage<T>(getter, setter);
        }

        /// <summary>
        /// Only the member names are taken from the two lambdas. The storage's constructor then
        /// looks up the outer name on instance's runtime type and checks that its type is
        /// TProperty1.
        /// </summary>
        public static ISettingValueStorage CreateStorageByStruct<TObject, TProperty1, TProperty2>(TObject instance, Expression<Func<TObject, TProperty1>> memberExpression1, Expression<Func<TProperty1, TProperty2>> memberExpression2) where TObject : class where TProperty1 : struct {
            Dalledor.Verify.Argument.IsNotNull(instance, nameof(instance));
            Dalledor.Verify.Argument.IsNotNull(memberExpression1, nameof(memberExpression1));
            Dalledor.Verify.Argument.IsNotNull(memberExpression2, nameof(memberExpression2));

            var outerMember = ((MemberExpression)memberExpression1.Body).Member;
            var innerMember = ((MemberExpression)memberExpression2.Body).Member;

            return new StructSettingValueStorage<TProperty1, TProperty2>(instance, outerMember.Name, innerMember.Name);
        }

        /// <summary>
        /// Works like CreateStorageByStruct with AreaF as the outer struct. The resulting storage
        /// treats the inner value as double whatever TProperty is.
        /// </summary>
        public static ISettingValueStorage CreateStorageByRoi<TObject, TProperty>(TObject instance, Expression<Func<TObject, AreaF>> memberExpression1, Expression<Func<AreaF, TProperty>> memberExpression2) where TObject : class where TProperty : struct {
            Dalledor.Verify.Argument.IsNotNull(instance, nameof(instance));
            Dalledor.Verify.Argument.IsNotNull(memberExpression1, nameof(memberExpression1));
            Dalledor.Verify.Argument.IsNotNull(memberExpression2, nameof(memberExpression2));

            var outerMember = ((MemberExpression)memberExpression1.Body).Member;
            var innerMember = ((MemberExpression)memberExpression2.Body).Member;

            return new AreaSettingValueStorage(instance, outerMember.Name, innerMember.Name);
        }

        /// <summary>
        /// Returns val when it already is a T and def when val is null. Otherwise it tries
        /// Convert.ChangeType. Example: Unbox&lt;int&gt;("5", 0) gives 5, while
        /// Unbox&lt;int&gt;("x", 0) gives 0 because the failed conversion is caught.
        /// </summary>
        private static T Unbox<T>(object val, T def) {
			if (val != null && val is T l)
				return l;

			if (val == null)
				return def;

			try {
				return (T)Convert.ChangeType(val, typeof(T));
			} catch {
				return def;
			}
		}

		/// <summary>
		/// Lazily yields one setting for each public instance property that carries
		/// SettingAttribute, inherited attributes included, and the attribute itself builds the
		/// setting. As an iterator, the null check on obj runs only when enumeration starts. A
		/// failure is logged and that property skipped, unless the exception is critical; a
		/// critical exception propagates and ends the enumeration.
		/// </summary>
		public static IEnumerable<IGeneralSetting> GetSettings(object obj) {
			Dalledor.Verify.Argument.IsNotNull(obj, nameof(obj));

			foreach (var mi in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)) {
				IGeneralSetting setting = null;

				try {
					if (setting != null)
						continue;

					var av = mi.GetCustomAttribute<SettingAttribute>(true);
					if (av != null)
						setting = av.CreateSetting(obj, mi);
				} catch (Exception ex) when (!ex.IsCritical()) {
					Log.Error($"Ошибка регистрации параметра: {mi.Name}.", ex);
				}

				if (setting != null)
					yield return setting;
			}
		}
	}

    /// <summary>
    /// Setting with minimum and maximum bounds. Its value lives either in a private field or behind
    /// get and set delegates. ValidateValue accepts every value, so the bounds are not enforced
    /// here.
    /// </summary>
    public sealed class RangeSetting<T> : BaseSetting<T>, Dalledor.Setup.Settings.IIntervalSetting<T>  where T : struct, IEquatable<T>
    {
        private T _value;

        /// <summary>
        /// Вызывается при изменении минимального или максимального значения.
        /// </summary>
        public event EventHandler MinMaxChanged;

        /// <summary>
        /// Вызывается при изменении шага.
        /// </summary>
        public event EventHandler StepChanged;

        public T Minimum { get; }
        public T Maximum { get; }

        private readonly Func<T> _getValue;
        private readonly Action<T> _setValue;
        /// <summary>
        /// A getter delegate takes precedence over _value, and a setter delegate over the field.
        /// Assigning throws through Verify.State when the setting is read-only.
        /// </summary>
        public T Value {
            get {
                if (_getValue != null)
                    return _getValue();
                return _value;
            }
            set {
                Dalledor.Verify.State.IsFalse(base.ReadOnly, "Setting is read-only.");

                if (_setValue != null)
                    _setValue(value);
                else
                    _value = value;
            }
        }

        public T Step { get; }

        /// <summary>
        /// The name also serves as the display name. The category is null and the setting is not
        /// marked advanced.
        /// </summary>
        internal RangeSetting(string name, T minimum, T maximum, T @default, Func<T> f, Action<T> a)
            : base(name, name, null, false, @default) {
            Minimum = minimum;
            Maximum = maximum;
            this._getValue = f;
            this._setValue = a;
        }

        public override bool ValidateValue(T value) {
            return true;
        }

        public object GetMinimum() {
            return Minimum;
        }

        public object GetMaximum() {
            return Maximum;
        }

        public object GetStep() {
            return default(T);
        }

        /// <summary>
        /// The provider's CreateSettingControl returns null, so this setting supplies no control of
        /// its own.
        /// </summary>
        protected override Dalledor.Setup.Settings.SettingControlOptions CreateDefaultSettingControlOptions() {
            return new Dalledor.Setup.Settings.SettingControlOptions(new StubProvider());
        }

        /// <summary>
        /// Shows the current value, read through the getter delegate when one was given.
        /// </summary>
        public override string ToString() {
            return this.Value.ToString();
        }

        private sealed class StubProvider : Dalledor.Setup.Settings.ISettingControlProvider
        {
            public Dalledor.Setup.Controls.BaseSettingControl CreateSettingControl(Dalledor.Setup.Settings.INamedParameter parameter, Dalledor.Setup.Settings.SettingControlOptions options) {
                return null;
            }
        }
    }
}
