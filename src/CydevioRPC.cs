/*
 * Declares an empty attribute type that marks members only by its presence.
 */
using System;
using UnityEngine;
using AlmeDor.Network;
using Random = UnityEngine.Random;

public class CydevioRPC : System.Attribute
{

}
