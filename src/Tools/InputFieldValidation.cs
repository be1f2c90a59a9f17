/*
 * Restores an input field's earlier text when an edit leaves it empty; PreEditCheck must run
 * before editing to record that text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InputFieldValidation : MonoBehaviour
{
    [SerializeField] private TMP_InputField thisInputField;
    private string fieldText;

    public void PreEditCheck()
    {
        fieldText = thisInputField.text;
    }

    public void PostEditCheck()
    {
        if (thisInputField.text == string.Empty)
        {
            thisInputField.text = fieldText;
        }
    }
}
