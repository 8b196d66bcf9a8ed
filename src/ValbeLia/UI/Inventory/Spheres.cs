/*
 * Shows the player's sphere counts as a fixed grid with one cell per sphere type, and lets one
 * sphere be selected to show its name and description. SpheresState asks the server for counts
 * every time it is enabled and keeps them in the static PlayerSpheres. On activation or on a
 * Response, it redraws each cell through SphereCell.ShowCount or HideCount. A cell's button passes
 * its type name to OnCellButton, which parses it and moves the highlight; _selectedSphere holds
 * the choice, with None meaning nothing is selected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Networking.Connection;
using static Networking.Message;
using Inventory;

namespace ValbeLia.UI.Inventory
{
  /// <summary>
  /// One grid cell. CountPositions, LightSprites and FrameSprites are parallel arrays indexed by a
  /// size state, and each needs at least three entries.
  /// </summary>
  public class SphereCell : MonoBehaviour
  {
    static float FadeDuration = 0.5f;

    public Spheres.SphereType SphereType;
    public Image Icon;
    public Image Toner;
    public Image SelectionLight;
    public Image CountFrame;
    public Text CountText;
    public Text TimerText;
    public Vector2[] CountPositions;
    public Sprite[] LightSprites;
    public Sprite[] FrameSprites;

    public void ShowCount(int count)
    {
      // The state grows with the digit count: up to 99 is 0, 100–999 is 1, and 1000 or more is 2;
      // for example, 250 uses index 1.
      int state = 0;
      if (count > 999)
      {
        state = 2;
      }
      else if (count > 99)
      {
        state = 1;
      }
      CountText.rectTransform.sizeDelta = CountPositions[state];
      SelectionLight.sprite = LightSprites[state];
      CountFrame.sprite = FrameSprites[state];

      // A positive count removes the dimming overlay, shows the frame and makes the cell
      // clickable; HideCount reverses all three.
      Toner.enabled = false;
      CountFrame.gameObject.SetActive(true);
      CountText.text = count.ToString();

      GetComponent<Button>().interactable = true;
    }

    public void HideCount()
    {
      Toner.enabled = true;
      CountFrame.gameObject.SetActive(false);
      GetComponent<Button>().interactable = false;
    }

    public void UpdateSelection(bool isSelected, bool isAnimate = true)
    {
      float alpha = isSelected ? 1f : 0f;
      if (isAnimate)
      {
        SelectionLight.CrossFadeAlpha(alpha, FadeDuration, ignoreTimeScale: true);
      }
      else
      {
        // Snaps the alpha first, and the fade to the same value then replaces any fade still
        // running, so the final state shows at once.
        SelectionLight.canvasRenderer.SetAlpha(alpha);
        SelectionLight.CrossFadeAlpha(alpha, FadeDuration, ignoreTimeScale: true);
      }
    }
  }

  public class SpheresState : MonoBehaviour, ISelectionGrid
  {
    static private Dictionary<Spheres.SphereType, string> _ShpereType2Name = new Dictionary<Spheres.SphereType, string>()
    {
      { Spheres.SphereType.None,      "случайная" },
      { Spheres.SphereType.Air,       "воздуха" },
      { Spheres.SphereType.Fire,      "огня" },
      { Spheres.SphereType.Forest,    "природы" },
      { Spheres.SphereType.Lightning, "молнии" },
      { Spheres.SphereType.Stone,     "камня" },
      { Spheres.SphereType.Water,     "воды" },
    };

    /// <summary>
    /// Cache of the last Response; while it is null, UpdateUI only logs a warning.
    /// </summary>
    static public Spheres PlayerSpheres;
    static public SpheresState Instance;

    /// <summary>
    /// Cells keyed by type, built in Awake from CellLinks; a repeated type keeps the later cell.
    /// </summary>
    Dictionary<Spheres.SphereType, SphereCell> _cells;
    /// <summary>
    /// Starts as None, which also means nothing is selected.
    /// </summary>
    Spheres.SphereType _selectedSphere;

    public List<SphereCell> CellLinks;
    public InventoryState ParentInventory;
    public CustomMultilineText NameText;
    public CustomMultilineText DescriptionText;
    public GameObject InfoPanel;

    // Use this for initialization
    void Awake()
    {
      Instance = this;
      _cells = new Dictionary<Spheres.SphereType, SphereCell>();
      foreach (SphereCell cell in CellLinks)
      {
        _cells[cell.SphereType] = cell;
      }

      GetComponent<UIState>().ActivateEvent += OnActivate;
      GetComponent<UIState>().DeactivateEvent += OnDeactivate;
    }

    void OnEnable()
    {
      Client.EventSystem.SpheresEvent -= OnSpheresMessage;
      Client.EventSystem.SpheresEvent += OnSpheresMessage;

      // Unlike the rune screen, this requests counts on every enable, not only when nothing is
      // cached.
      RequestSpheres();
    }

    void OnDisable()
    {
      Client.EventSystem.SpheresEvent -= OnSpheresMessage;
    }

    static public void RequestSpheres()
    {
      Client.Send(new SpheresMsg()
      {
        OpCode = SpheresMsg.OperationCodes.Request
      }, true);
    }

    void OnSpheresMessage(SpheresMsg message)
    {
      if (message.OpCode == SpheresMsg.OperationCodes.Response)
      {
        PlayerSpheres = message.SpheresData;
        // The data is always stored but drawn only while the object is active in the hierarchy;
        // OnActivate draws it later.
        if (gameObject.activeInHierarchy)
        {
          UpdateUI();
        }
      }
    }

    void OnActivate()
    {
      ClearSelection(isAnimated: false);
      UpdateUI();
    }

    void OnDeactivate()
    {
    }

    public void UpdateUI()
    {
      Debug.Log("Update Spheres UI");
      if (PlayerSpheres != null)
      {
        foreach (var cell in _cells.Values)
        {
          int count = PlayerSpheres.GetValue(cell.SphereType);
          if (count > 0)
          {
            cell.ShowCount(count);
          }
          else
          {
            cell.HideCount();
            // A selected sphere whose count drops to zero loses its selection and info panel.
            if (cell.SphereType == _selectedSphere)
            {
              ClearSelection(isAnimated: false);
            }
          }
        }
      }
      else
      {
        Debug.LogWarning("_spheres is null!");
      }
    }

    public void ClearSelection(bool isAnimated)
    {
      Debug.Log("Spheres ClearSelection()");
      foreach (var cell in CellLinks)
        cell.UpdateSelection(isSelected: false, isAnimate: isAnimated);
      _selectedSphere = Spheres.SphereType.None;
      InventoryInfoPanel.instance.Clear();
      InfoPanel.SetActive(false);
    }

    void SelectSphere(Spheres.SphereType sphereType)
    {
      // Only the previous cell is turned off. When nothing was selected, ParentInventory is asked
      // to clear its own selection instead.
      if (_selectedSphere != Spheres.SphereType.None)
      {
        _cells[_selectedSphere].UpdateSelection(false);
      }
      else
      {
        if (ParentInventory != null)
          ParentInventory.ClearSelection(true);
      }

      _selectedSphere = sphereType;
      _cells[_selectedSphere].UpdateSelection(true);

      string typeName = string.Empty;
      // Types missing from the table fall back to the enum name.
      if (!_ShpereType2Name.TryGetValue(sphereType, out typeName))
      {
        typeName = sphereType.ToString();
      }
      NameText.text = "Сфера " + typeName;
      DescriptionText.text = "Данный предмет необходим,\nдля улучшения мастерства";

      InfoPanel.SetActive(true);
    }

    public void OnCellButton(string sphereTypeName)
    {
      AudioManager.Play(AudioManager.SoundType.Click);

      Debug.Log("Presed sphere cell with typeName: " + sphereTypeName);
      // Enum.Parse is case-sensitive here and throws ArgumentException for a name that is not a
      // SphereType member.
      Spheres.SphereType sphereType = (Spheres.SphereType)System.Enum.Parse(typeof(Spheres.SphereType), sphereTypeName);
      SelectSphere(sphereType);
    }
  }
}
