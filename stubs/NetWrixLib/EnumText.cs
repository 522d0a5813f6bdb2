// Stand-in for the vendor library's enum display-text facility: [EnumText("...")] on enum members, read back with GetText().
using System;
using System.Reflection;

namespace NetWrixLib
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class EnumTextAttribute : Attribute
    {
        public EnumTextAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }

    public static class EnumHelper
    {
        /// <summary>The [EnumText] of the value's member; otherwise value.ToString() (also for undefined values). Null gives "".</summary>
        public static string GetText(this Enum value)
        {
            if (value == null)
                return string.Empty;
            string name = value.ToString();
            FieldInfo field = value.GetType().GetField(name, BindingFlags.Public | BindingFlags.Static);
            if (field != null)
            {
                EnumTextAttribute attr = (EnumTextAttribute)Attribute.GetCustomAttribute(field, typeof(EnumTextAttribute));
                if (attr != null && attr.Text != null)
                    return attr.Text;
            }
            return name;
        }
    }
}
