// Stand-in for GoKit (tween library): GoTweenUtils, property access by name and the ease curves. Not the real library; plain and small.
using System;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

public static class GoTweenUtils
{
    // Reads and writes one named field or property of one object.
    internal sealed class Accessor
    {
        public Func<object> get;
        public Action<object> set;
    }

    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    // The most derived field or property with this name (a derived one may hide a base one).
    static MemberInfo findMember(Type type, string propertyName)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            PropertyInfo property = t.GetProperty(propertyName, Flags);
            if (property != null)
            {
                return property;
            }
            FieldInfo field = t.GetField(propertyName, Flags);
            if (field != null)
            {
                return field;
            }
        }
        return null;
    }

    // A getter delegate of type T (e.g. Func<Color>) for target's field or property; null if it has none.
    public static T getterForProperty<T>(object target, string propertyName) where T : class
    {
        MemberInfo member = findMember(target.GetType(), propertyName);
        if (member == null)
        {
            return null;
        }
        Expression body = Expression.MakeMemberAccess(Expression.Constant(target), member);
        return Expression.Lambda<T>(body).Compile();
    }

    internal static Accessor accessorForProperty(object target, string propertyName)
    {
        MemberInfo member = findMember(target.GetType(), propertyName);
        if (member is PropertyInfo property && property.CanRead && property.CanWrite)
        {
            return new Accessor { get = () => property.GetValue(target), set = value => property.SetValue(target, value) };
        }
        if (member is FieldInfo field)
        {
            return new Accessor { get = () => field.GetValue(target), set = value => field.SetValue(target, value) };
        }
        return null;
    }

    // Robert Penner's ease curves on normalised time t (0..1).
    internal static float ease(GoEaseType easeType, float t)
    {
        switch (easeType)
        {
            case GoEaseType.QuadIn:
                return t * t;
            case GoEaseType.QuadOut:
                return -t * (t - 2f);
            case GoEaseType.QuadInOut:
                t *= 2f;
                if (t < 1f)
                {
                    return 0.5f * t * t;
                }
                t -= 1f;
                return -0.5f * (t * (t - 2f) - 1f);
            default:
                return t;
        }
    }
}
