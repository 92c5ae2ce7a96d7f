/*
 * Shows a wallet address in a label; the copy button puts the label's text on the system
 * clipboard.
 */
using TMPro;
using UnityEngine;
using FendaTia;

public class PopupNotEnoughSUI : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI walletAddress;

    private string address;

    public void Init(string address)
    {
        this.address = address;
        this.walletAddress.text = address;
    }

    public void OnClickCopyButton()
    {
        GUIUtility.systemCopyBuffer = walletAddress.text;
    }
}
