/*
 * Every note adds its own listeners to the shared note-panel buttons, so each click reaches every
 * note. Only the note PlayerRaycaster currently holds as _findedNote shows its text or closes the
 * panel.
 */
using UnityEngine;

public class TheNote : MonoBehaviour
{
    public string noteText;
    
    private void Start()
    {
        UIElementsController.Instance.closeNotePanel.onClick.AddListener(CloseNotePanel);
        UIElementsController.Instance._noteButton.onClick.AddListener(ReadNote);
    }

    private void Update()
    {
        
    }

    public void ReadNote()
    {
        if (PlayerRaycaster._findedNote != this) return;
        UIElementsController.Instance.notePanelText.text = PlayerRaycaster._findedNote.noteText;
        UIElementsController.Instance.notePanel.SetActive(true);
    }
    
    public void CloseNotePanel()
    {
        if (PlayerRaycaster._findedNote != this) return;
        AudioController.Instance.PlaySound(Clips.Button);
        UIElementsController.Instance.notePanel.SetActive(false);
    }
}
