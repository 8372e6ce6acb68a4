// Stand-in for the XNA Framework's Vector3Converter, which no package registry serves for this
// platform (net48 on Mono). It holds only the members this project calls.
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Microsoft.Xna.Framework.Design
{
    // Lets a PropertyGrid show a Vector3 as "x, y, z" (invariant culture) and expand it into
    // editable X, Y and Z entries.
    public class Vector3Converter : ExpandableObjectConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
            {
                return base.ConvertFrom(context, culture, value);
            }
            string[] parts = text.Split(',');
            if (parts.Length != 3)
            {
                throw new FormatException("Expected three comma-separated numbers: \"x, y, z\".");
            }
            return new Vector3(
                float.Parse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture),
                float.Parse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture),
                float.Parse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture));
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Vector3)
            {
                Vector3 v = (Vector3)value;
                return string.Format(CultureInfo.InvariantCulture, "{0:R}, {1:R}, {2:R}", v.X, v.Y, v.Z);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            return new Vector3((float)propertyValues["X"], (float)propertyValues["Y"], (float)propertyValues["Z"]);
        }

        // Vector3 exposes fields, which TypeDescriptor does not list, so X, Y and Z are described
        // here for the grid to expand.
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            return new PropertyDescriptorCollection(new PropertyDescriptor[]
            {
                new FieldDescriptor("X"), new FieldDescriptor("Y"), new FieldDescriptor("Z")
            });
        }

        private class FieldDescriptor : PropertyDescriptor
        {
            private readonly FieldInfo field;

            public FieldDescriptor(string name)
                : base(name, null)
            {
                field = typeof(Vector3).GetField(name);
            }

            public override Type ComponentType { get { return typeof(Vector3); } }
            public override Type PropertyType { get { return typeof(float); } }
            public override bool IsReadOnly { get { return false; } }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override void ResetValue(object component)
            {
            }

            public override bool ShouldSerializeValue(object component)
            {
                return true;
            }

            public override object GetValue(object component)
            {
                return field.GetValue(component);
            }

            // Changes the boxed copy only; the grid rebuilds the Vector3 through CreateInstance.
            public override void SetValue(object component, object value)
            {
                field.SetValue(component, value);
                OnValueChanged(component, EventArgs.Empty);
            }
        }
    }
}
