// The text an enum member is sent as on the wire: one attribute (read by Json.cs) under the three names the enums use.
using System;

[AttributeUsage(AttributeTargets.Field)]
class enum_строка : Attribute
{
    public readonly string значение;

    public enum_строка(string значение)
    {
        this.значение = значение;
    }
}

class JsonStringAttribute : enum_строка
{
    public JsonStringAttribute(string value) : base(value)
    {
    }
}

class WimValueAttribute : enum_строка
{
    public WimValueAttribute(string value) : base(value)
    {
    }
}

class JsonNameAttribute : enum_строка
{
    public JsonNameAttribute(string value) : base(value)
    {
    }
}
