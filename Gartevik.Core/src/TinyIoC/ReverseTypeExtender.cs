/*
 * Extension methods that expose System.Type properties as method calls, so code written as
 * type.IsClass() or type.BaseType() compiles against the plain Type API. Each method returns the
 * same-named property with no added logic. A null type passes into the method and then fails there
 * with a NullReferenceException on the property read.
 */
using System;
using System.Reflection;

#pragma warning disable 1591

namespace TinyIoC
{
    /// <summary>
    /// Internal, so only code in this assembly can call these helpers.
    /// </summary>
    internal static class ReverseTypeExtender
    {
        public static bool IsClass(this Type type)
        {
            return type.IsClass;
        }

        public static bool IsAbstract(this Type type)
        {
            return type.IsAbstract;
        }

        public static bool IsInterface(this Type type)
        {
            return type.IsInterface;
        }

        public static bool IsPrimitive(this Type type)
        {
            return type.IsPrimitive;
        }

        public static bool IsValueType(this Type type)
        {
            return type.IsValueType;
        }

        public static bool IsGenericType(this Type type)
        {
            return type.IsGenericType;
        }

        public static bool IsGenericParameter(this Type type)
        {
            return type.IsGenericParameter;
        }

        public static bool IsGenericTypeDefinition(this Type type)
        {
            return type.IsGenericTypeDefinition;
        }

        public static Type BaseType(this Type type)
        {
            return type.BaseType;
        }

        public static Assembly Assembly(this Type type)
        {
            return type.Assembly;
        }
    }

}
