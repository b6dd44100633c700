/*
 * Declares the internal class ss, which has no members.
 */
using UnityEngine;
internal class ss {
}
