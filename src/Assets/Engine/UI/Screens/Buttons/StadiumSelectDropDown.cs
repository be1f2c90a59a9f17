/*
 * Holds a uGUI Dropdown and a stadium data manager reference; when the component starts, it
 * removes every option from the dropdown.
 */
using TMPro;
using Track;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace UI
{
    public class StadiumSelectDropDown : MonoBehaviour
    {
        [SerializeField] private Dropdown dropDown;
        [SerializeField] private StadiumDataManager stadiumMan;

        private int[] stadiumID;
        
        private void Start()
        {
            
            dropDown.ClearOptions();
            
        }
    }


}
