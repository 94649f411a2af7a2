using UnityEngine;

/// <summary>
/// Holds the floor colours and puts the selected one on the floor material. Each completed level
/// moves to the next colour, wrapping after the last.
/// </summary>
public class ThemeManager : MonoBehaviour
{
    public Color[] floorColor;
    public int selectedColorIndex;
    public Material floorMaterial;

    void Start()
    {
        floorMaterial.color = floorColor[selectedColorIndex];
    }

    public void ChangeTheme()
    {
        selectedColorIndex = (selectedColorIndex + 1) % floorColor.Length;
        floorMaterial.color = floorColor[selectedColorIndex];
    }
}
