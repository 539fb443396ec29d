/*
 * An empty PropertyAttribute subclass that carries no data or behavior of its own.
 */
using UnityEngine;

public class CompactAttribute : PropertyAttribute {
}
