using WellaLor;
using UnityEngine;
using UnityEngine.UI;

public class TileRack : MonoBehaviour
{
    #region Gameobject_Reference
    [Space(50)]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private GameObject[] tiles;
    [SerializeField] private GameObject radioButton;
    [SerializeField] private Toggle toggle;
    #endregion
    
    #region Data_Variables
    [Space(50)]
    [Header("DATA VARIABLES")]
    [Header("NOTICE: ONLY FOR DEBUGGIN PURPOSE. DO NOT ASSIGN ANY DEFAULT VALUES")]
    [SerializeField] private TileRackModel _tileRackModel;
    #endregion

    #region Properties
    public TileRackModel TileRackModelGetter => _tileRackModel;
    #endregion

    #region Delegates_and_Events
    public delegate void OnToggleButtonClicked(params object[] args);
    public static OnToggleButtonClicked onToggleButtonClicked;
    
    public static void RaiseOnToggleButtonClicked(params object[] args) { onToggleButtonClicked?.Invoke(args); }
    #endregion



    /// <summary>
    /// Initialised the tile rack and populates the tiles for the rack.
    /// </summary>
    /// <param name="tileRack"></param>
    public void Init(string tileRack)
    {
        // A stored value of 1 means the dealt rack is the default choice, so normal racks start on
        // and the special rack starts off; 2 (the special rack taken last) does the reverse.
        bool isev1Selected = (LocalSessionDataManager.DefaultTileRackToggle == 1);
        // With the experiment off, the toggle keeps its state from the scene.
        if (Experiments.W2ETileRackJoin != 0)
        {
            // Experiment is on
            if (!_tileRackModel.isSpecialTileRack)
            {
                // If its not the special tile rack (not ev1 ev2)
                toggle.isOn = isev1Selected;
            }
            else
            {
                // if the tilerack is the special one (ev1 ev2)
                toggle.isOn = !isev1Selected;
            }
        }

        // The model must be filled before populating, since PopulateTileRack reads
        // assignedTileRack.
        InitTileRackModel(tileRack);
        PopulateTileRack();
        ToggleState();

        if (!_tileRackModel.isSpecialTileRack)
        {
            // Only a normal rack announces its initial toggle, so listeners first see the standard
            // choice.
            RaiseOnToggleButtonClicked(toggle);
        }
    }



    private void InitTileRackModel(params object[] args)
    {
        _tileRackModel.assignedTileRack = args[0] as string;
        _tileRackModel.toggle = toggle;
    }

    private void SetTileRackVisualState(bool state)
    {
        toggle.isOn = state;
    }

    //called from the unity toggle state changed
    public void ToggleState()
    {
        ChangeRadioButton(toggle.isOn);
    }

    private void ChangeRadioButton(bool radioButtonState)
    {
        radioButton.SetActive(radioButtonState);
    }

    private void PopulateTileRack()
    {
        for (int i = 0; i < tiles.Length; i++)
        {
            // Tiles are filled only when the rack string length equals the tile count; otherwise
            // every tile keeps its previous content.
            if (tiles.Length == _tileRackModel.assignedTileRack.Length)
            {
                tiles[i].GetComponent<TileImageWithScore>().Init(_tileRackModel.assignedTileRack[i].ToString());
            }
        }
    }

    /// <summary>
    /// Plays the tap sound, syncs the radio button to the toggle, then notifies listeners with the
    /// toggle as the argument.
    /// </summary>
    public void ToggleButtonClicked()
    {
        SoundController.data.playTap();
        ToggleState();
        RaiseOnToggleButtonClicked(toggle);

    }



    [System.Serializable]
    public struct TileRackModel
    {
        public string assignedTileRack;
        public Toggle toggle;
        public bool isSpecialTileRack;
    }
}
