/*
 * Shows one word of a generated name, taken from the first or second word list according to
 * nameType. GenerateName keeps drawing until the Name setter reports a change, so a reroll always
 * differs from the word shown. Value holds the list index of the displayed word, so the same word
 * can be restored later with SetName.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameGeneratorPanel : MonoBehaviour 
{
	public NameGeneratorUtility.NameType nameType;
	[SerializeField]
	Text nameText;
    
    private int _value;
    private bool newName;
    private string _name = string.Empty;

    public void GenerateName()
    {
        newName = false;
        switch (nameType) {
            case NameGeneratorUtility.NameType.First:
                // The Name setter sets newName to false when a draw equals the current name, so
                // that case draws again.
                while (!newName) {
                    Name = NameGeneratorUtility.GetRandomFirstName(out _value);
                }
                break;
            case NameGeneratorUtility.NameType.Second:
                while (!newName) {
                    Name = NameGeneratorUtility.GetRandomSecondName(out _value);
                }
                break;
            default:
                break;
        }
    }

    public string Name
    {
        get { return _name; }
        set 
        {
            // Assigning the current name again leaves the text untouched and reports no change.
            if( _name == value ) {
                newName = false;
                return;
            }

            newName = true;
            this.nameText.gameObject.SetActive( false );
            nameText.text = value;
            this.nameText.gameObject.SetActive( true );
            _name = value;
        }
    }

    public void SetName(int nameIndex, NameGeneratorUtility.NameType type)
    {
        // The word list is chosen by the panel's nameType.
        switch (nameType)
        {
            case NameGeneratorUtility.NameType.First:
                Name = NameGeneratorUtility.GetFirstName(nameIndex);
                break;
            case NameGeneratorUtility.NameType.Second:
                Name = NameGeneratorUtility.GetSecondName(nameIndex);
                break;
			default:
				break;
        }

        // The index is stored even when the name was already shown.
        _value = nameIndex;
    }

    public int Value
    {
        get { return _value; }
    }
}
