using System;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// A Color that can be saved (protobuf) and sent over the network as float[] {r, g, b, a}.
/// </summary>
[Serializable]
[ProtoContract]
public class color
{
    [ProtoMember(1)]
    public float r;
    [ProtoMember(2)]
    public float g;
    [ProtoMember(3)]
    public float b;
    [ProtoMember(4)]
    public float a;
    public color() { }
    public color(float r, float g, float b, float a)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }
    public color(float[] c) : this(c[0], c[1], c[2], c[3]) { }
    public color(Color c) : this(c.r, c.g, c.b, c.a) { }
    public static implicit operator Color(color c)
    {
        return new Color(c.r, c.g, c.b, c.a);
    }
    public static implicit operator color(Color c)
    {
        return new color(c);
    }
    public static explicit operator float[](color c)
    {
        return new float[] { c.r, c.g, c.b, c.a };
    }
}
