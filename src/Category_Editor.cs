/*
 * Asset holding one category's icon, card tint and icon size.
 */
using UnityEngine;

[CreateAssetMenu(menuName ="Data/Category")]
public class Category_Editor : ScriptableObject
{
    public Sprite icon;
    public Color cardColor;
    public Vector2 newSize;
}
