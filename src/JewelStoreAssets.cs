/*
 * Declares an empty plain class with no data or methods.
 */
using UnityEngine;

public class JewelStoreAssets {

}
