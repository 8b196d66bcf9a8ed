/*
 * Cells that reveal one item of an unboxing. Config sets the icon and count but keeps both hidden.
 * Show fades the icon in, plays the cell's Animation and reveals the count halfway through. The
 * subclasses get the icon for a potion, rune or sphere from the matching inventory screen's cells
 * or sprite table.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI.Inventory
{
  public class UnboxCell : MonoBehaviour
  {
    /// <summary>
    /// Target play time in seconds; Show scales the clip's speed to fit it.
    /// </summary>
    protected static float AnimationLength = 0.2f;

    public Text CountText;
    public Image IconImage;
    public Image SmokeImage;

    public void Config(Sprite iconSprite, int count)
    {
      IconImage.sprite = iconSprite;
      Config(count);
    }

    public void Config(int count)
    {
      // Both stay hidden until Show; a count of 0 leaves the old text in place.
      IconImage.enabled = false;
      CountText.enabled = false;
      if (count > 0)
      {
        CountText.text = count.ToString();
      }
    }

    public virtual IEnumerator Show()
    {
      IconImage.enabled = true;
      IconImage.canvasRenderer.SetAlpha(0f);
      IconImage.CrossFadeAlpha(1f, 0.01f, false);

      var anim = GetComponent<Animation>();
      var defAnim = anim[anim.clip.name];
      // Speed is clip length divided by target time; for example, a 0.6 s clip plays at speed 3 to
      // last 0.2 s.
      defAnim.speed = defAnim.length / AnimationLength;
      anim.Play();
      // The count appears and the sound plays halfway through, after 0.1 s.
      yield return new WaitForSeconds(AnimationLength * 0.5f);
      CountText.enabled = true;
      AudioManager.Play(AudioManager.SoundType.Get);
    }
  }

  public class UnboxPotionCell : UnboxCell
  {
    [SerializeField]
    private PotionsState _potions;

    public void Config(global::Inventory.Potions.PotionType potionType, int count)
    {
      // Uses the icon from the potion screen's cell for the same type.
      PotionCell cell = _potions.CellLinks.Find(pc => pc.PotionType == potionType);
      Config(cell.Icon.sprite, count);
    }
  }

  public class UnboxRuneCell : UnboxCell
  {
    [SerializeField]
    private RunesState _runes;

    public void Config(global::Inventory.Runes.RuneType runeType, global::Inventory.Runes.Classes runeClass)
    {
      // A count of 0 leaves the count text unset, so a rune shows only its icon.
      Config(_runes.SpriteMap[runeType].ClassList[(int)runeClass], 0);
    }

    public override IEnumerator Show()
    {
      yield return base.Show();
    }
  }

  public class UnboxSphereCell : UnboxCell
  {
    [SerializeField]
    private SpheresState _spheres;

    public void Config(global::Inventory.Spheres.SphereType sphereType, int count)
    {
      SphereCell cell = _spheres.CellLinks.Find(sc => sc.SphereType == sphereType);
      Config(cell.Icon.sprite, count);
    }
  }
}
