using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GUISDK
{
    /// <summary>A binding converter written with the types it converts: a value of another type is left unset.</summary>
    public abstract class ValueConverter<TSource, TTarget> : IValueConverter
    {
        /// <summary>Whether a null value is handed to Convert (else the binding is left unset).</summary>
        protected virtual bool AllowNullValue
        {
            get { return false; }
        }

        protected abstract TTarget Convert(TSource value);

        protected virtual TSource ConvertBack(TTarget value)
        {
            throw new NotSupportedException(GetType().Name + " converts one way only.");
        }

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TSource source;
            return ConverterValues.TryCast(value, AllowNullValue, out source) ? (object)Convert(source) : DependencyProperty.UnsetValue;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TTarget target;
            return ConverterValues.TryCast(value, AllowNullValue, out target) ? (object)ConvertBack(target) : DependencyProperty.UnsetValue;
        }
    }

    /// <summary>A typed binding converter that also takes a typed converter parameter (a string in XAML is converted to it).</summary>
    public abstract class ValueConverter<TSource, TTarget, TParameter> : IValueConverter
    {
        protected virtual bool AllowNullValue
        {
            get { return false; }
        }

        protected abstract TTarget Convert(TSource value, TParameter parameter);

        protected virtual TSource ConvertBack(TTarget value, TParameter parameter)
        {
            throw new NotSupportedException(GetType().Name + " converts one way only.");
        }

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TSource source;
            return ConverterValues.TryCast(value, AllowNullValue, out source)
                ? (object)Convert(source, ConverterValues.ToParameter<TParameter>(parameter))
                : DependencyProperty.UnsetValue;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TTarget target;
            return ConverterValues.TryCast(value, AllowNullValue, out target)
                ? (object)ConvertBack(target, ConverterValues.ToParameter<TParameter>(parameter))
                : DependencyProperty.UnsetValue;
        }
    }

    /// <summary>A typed converter of two bound values into one.</summary>
    public abstract class MultiValueConverter<TSource1, TSource2, TTarget> : IMultiValueConverter
    {
        protected abstract TTarget Convert(TSource1 value1, TSource2 value2);

        object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            TSource1 first;
            TSource2 second;
            if (values == null || values.Length < 2
                || !ConverterValues.TryCast(values[0], true, out first) || !ConverterValues.TryCast(values[1], true, out second))
                return DependencyProperty.UnsetValue;
            return Convert(first, second);
        }

        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException(GetType().Name + " converts one way only.");
        }
    }

    internal static class ConverterValues
    {
        public static bool TryCast<T>(object value, bool allowNull, out T result)
        {
            if (value is T)
            {
                result = (T)value;
                return true;
            }
            result = default(T);
            return value == null && allowNull && default(T) == null;
        }

        public static T ToParameter<T>(object parameter)
        {
            if (parameter is T || parameter == null)
                return parameter == null ? default(T) : (T)parameter;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)TypeDescriptor.GetConverter(type).ConvertFrom(null, CultureInfo.InvariantCulture, parameter);
        }
    }
}
