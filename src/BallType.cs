/*
 * Holds inspector data for one ball: a material, an availability condition text and a preview
 * sprite.
 */
using UnityEngine;

public class BallType : MonoBehaviour {

    public Material material;

    public string availableCondition;

    public Sprite overviewSprite;
}
