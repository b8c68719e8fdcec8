/*
 * Reflection helpers: two process-wide synchronized caches map types to assembly-qualified names
 * and names back to types, computing each entry on first request. The remaining members wrap
 * FieldInfo and PropertyInfo access in getter and setter delegates, resolve a member's default
 * from DefaultValueAttribute or its type, and read a member's JsonMemberAttribute.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Logging
{
    public static class TypeHelper
    {
        public static System.String GetAssemblyQualifiedName(System.Type type)
        {
            System.String cached;
            if (TypeHelper.assemblyQualifiedNames.TryGetValue(type, out cached))
            {
                return cached;
            }
            System.String name = type.AssemblyQualifiedName;
            TypeHelper.assemblyQualifiedNames.Add(type, name);
            return name;
        }
        public static System.Type GetTypeByName(System.String name)
        {
            System.Type type;
            if (TypeHelper.typesByName.TryGetValue(name, out type))
            {
                return type;
            }
            // Type.GetType returns null for a name it cannot resolve, and that null is cached too,
            // so later calls for the same name return null without searching again.
            type = System.Type.GetType(name);
            TypeHelper.typesByName.Add(name, type);
            return type;
        }
        private static readonly Algorithms.SynchronizedDictionary<System.Type, System.String> assemblyQualifiedNames = new Algorithms.SynchronizedDictionary<System.Type, System.String>();
        private static readonly Algorithms.SynchronizedDictionary<System.String, System.Type> typesByName = new Algorithms.SynchronizedDictionary<System.String, System.Type>();
        public static TypeHelper.SetterDelegate CreateFieldSetter(System.Type type, System.Reflection.FieldInfo field)
        {
            // Each call of the returned delegate goes through FieldInfo.SetValue; returning target
            // hands back the same object, which for a boxed struct is the box that was changed.
            return new TypeHelper.SetterDelegate((System.Object target, System.Object value) => { field.SetValue(target, value); return target; });
        }
        public static TypeHelper.SetterDelegate CreatePropertySetter(System.Type type, System.Reflection.PropertyInfo property)
        {
            // Passing null as the index arguments fits only non-indexed properties.
            return new TypeHelper.SetterDelegate((System.Object target, System.Object value) => { property.SetValue(target, value, null); return target; });
        }
        public static TypeHelper.GetterDelegate CreateFieldGetter(System.Type type, System.Reflection.FieldInfo field)
        {
            return new TypeHelper.GetterDelegate((System.Object target) => { return field.GetValue(target); });
        }
        public static TypeHelper.GetterDelegate CreatePropertyGetter(System.Type type, System.Reflection.PropertyInfo property)
        {
            return new TypeHelper.GetterDelegate((System.Object target) => { return property.GetValue(target, null); });
        }
        public static System.Object GetPropertyDefault(System.Reflection.PropertyInfo property)
        {
            // Only attributes declared on the property itself count, since inherit is false; the
            // first DefaultValueAttribute wins, e.g. [DefaultValue(5)] yields 5.
            System.ComponentModel.DefaultValueAttribute attribute = Algorithms.Enumerables.FirstOrDefault<System.Object>(property.GetCustomAttributes(typeof(System.ComponentModel.DefaultValueAttribute), false)) as System.ComponentModel.DefaultValueAttribute;
            if (attribute != null)
            {
                return attribute.Value;
            }
            // Without the attribute the fallback comes from the property's type via
            // ValueComparer.GetDefaultValue.
            return App.Core.ValueComparer.GetDefaultValue(property.PropertyType);
        }
        public static System.Object GetFieldDefault(System.Reflection.FieldInfo field)
        {
            // Same rule as GetPropertyDefault, applied to a field and its FieldType.
            System.ComponentModel.DefaultValueAttribute attribute = Algorithms.Enumerables.FirstOrDefault<System.Object>(field.GetCustomAttributes(typeof(System.ComponentModel.DefaultValueAttribute), false)) as System.ComponentModel.DefaultValueAttribute;
            if (attribute != null)
            {
                return attribute.Value;
            }
            return App.Core.ValueComparer.GetDefaultValue(field.FieldType);
        }
        public static Behaviors.JsonMemberAttribute GetMemberMetadata(System.Reflection.MemberInfo member)
        {
            return App.Core.TypeExtensions.GetAttribute<Behaviors.JsonMemberAttribute>(member);
        }
        public delegate System.Object SetterDelegate(System.Object target, System.Object value);
        public delegate System.Object GetterDelegate(System.Object target);
    }
}
