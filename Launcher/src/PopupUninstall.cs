/*
 * Shows uninstall progress for a folder as its files disappear, along with a looping dotted label.
 * Setting the folder starts a polling loop that compares the folder's current size with its size
 * at the start. Once nothing is left, the loop hides the popup.
 */
using System;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupUninstall : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI uninstallingLabel;

    [SerializeField]
    private Image progressImage;

    private string targetFolder;

    private void Start()
    {
        PlayUninstallingTextAnimation().Forget();
    }

    public void SetTargetUninstallFolder(string targetFolder)
    {
        this.targetFolder = targetFolder;

        UpdateUninstallProgress().Forget();
    }

    private async UniTaskVoid UpdateUninstallProgress()
    {
        long totalSize = GetDirectorySize(targetFolder);

        // Fill is the share of the starting size that has been removed: with 300 of 1000 bytes
        // gone it is 0.3. It reaches 1 only when the folder is empty or gone.
        while (progressImage.fillAmount < 1)
        {
            long remainSize = totalSize - GetDirectorySize(targetFolder);

            progressImage.fillAmount = (float)remainSize / totalSize;

            await UniTask.Delay(500);
        }
        progressImage.fillAmount = 1;
        await UniTask.Delay(2000);
        GetComponent<Doozy.Runtime.UIManager.Containers.UIPopup>().Hide();
    }

    long GetDirectorySize(string folderPath)
    {
        DirectoryInfo directory = new DirectoryInfo(folderPath);
        // Sums files in every subfolder; a folder that is gone holds nothing.
        return directory.Exists ? directory.EnumerateFiles("*", SearchOption.AllDirectories).Sum(fi => fi.Length) : 0;
    }
    private async UniTaskVoid PlayUninstallingTextAnimation()
    {
        string[] dots = { ".", "..", "..." };
        int index = 0;

        while (true)
        {
            await UniTask.Delay(TimeSpan.FromSeconds(1), false, PlayerLoopTiming.Update);
            uninstallingLabel.text = "Uninstalling" + dots[index];
            // Cycles through one, two and three dots, one step per second; at index 2 it wraps
            // back to 0.
            index = (index + 1) % dots.Length;
        }
    }
}
