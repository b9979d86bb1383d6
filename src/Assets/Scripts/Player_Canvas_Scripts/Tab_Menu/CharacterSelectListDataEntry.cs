/*
 * Shows one saved character slot in the selection list; selecting it passes the slot's _dataID to
 * ProfileDataManager as the file index. Each frame the highlight shows only while this slot's file
 * is the profile manager's current file. The texts show the file's nickname and level, or
 * placeholders for an empty slot.
 */
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CharacterSelectListDataEntry : ListDataEntry
{
    [Header("Character Select Data Entry")]
    public CharacterFile _characterFileData;
    public Button _characterFileSelectButton = null;

    [SerializeField] Image _selectedImage = null;
    [SerializeField] Text _characterNicknameText;
    [SerializeField] Text _characterInfoText;

    public void Select_CharacterData()
    {
        ProfileDataManager._current.Set_FileIndex(_dataID);
    }

    private void Update()
    {
        this._selectedImage.enabled = _characterFileData == ProfileDataManager._current._characterFile;

        if (_characterFileData._isEmptySlot)
        {
            _characterNicknameText.text = "Empty Slot";
            _characterInfoText.text = "-";
        }
        else
        {
            _characterNicknameText.text = $"{_characterFileData._nickName}";
            _characterInfoText.text = string.Format("Lv. {0} Freelancer", _characterFileData._statsProfile._currentLevel);
        }
    }
}
