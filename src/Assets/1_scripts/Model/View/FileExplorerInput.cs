using System;
using UnityEngine;

public class FileExplorerInput : MonoBehaviour, InputInterface {

    private InputManager iM;
    private FileExplorerView fileExplorerView;

    public void SetInputManager(InputManager iM_) {
        iM = iM_;
    }

    public void SetFileExplorerView(FileExplorerView fileExplorerView_) {
        fileExplorerView = fileExplorerView_;
    }

    public void Selected(int ix) {
        fileExplorerView.SelectFile(ix);
    }

    public void Clicked(string item) {
        throw new NotImplementedException("issue 5");
    }

    public void OnPointerEnter(string item) { }
    public void OnPointerExit(string item) { }
}
