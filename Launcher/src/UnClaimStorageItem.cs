/*
 * One unclaimed reward row. It shows the amount and the type's icon, asks for confirmation, then
 * posts a reclaim request for its id. A successful claim is reported through OnItemClaimSuccess,
 * and the no-valid-gas error code opens the not-enough popup.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using FendaTia;

public class UnClaimStorageItem : MonoBehaviour
{
    #region Events

    public Action<UnClaimStorageItem> OnItemClaimSuccess;

    #endregion

    #region Inspector variables

    [SerializeField]
    private ItemIcon[] itemIcons;
    [SerializeField]
    private Image itemIcon;
    [SerializeField]
    private TextMeshProUGUI itemQuantity;

    #endregion

    #region Member variables

    private UnClaimStorageItemData data;

    #endregion
    #region API URL
    private static readonly string api_reclaim = "api/asset-item-reclaim/reclaim";
    #endregion

    public void Init(UnClaimStorageItemData data)
    {
        this.data = data;
        itemQuantity.text = data.loyaltyPoint.ToKMB();
        // First throws if no icon entry matches the type, so itemIcons must cover every type the
        // server sends.
        itemIcon.sprite = itemIcons.First(i => i.type.Equals(data.type)).icon;
    }

    public void OnClaimButtonClick()
    {
        ShowConfirmPopup().Forget();
    }

    //Show button Confirm popup
    private async UniTaskVoid ShowConfirmPopup()
    {
        // The first button cancels with no action; only the second starts the claim. The play_bit
        // type reads as PlayBits, and any other type as Infinity Credits.
        await PopupManager.ShowConfirmPopup("CONFIRMATION", $"Are you sure you want to claim {data.loyaltyPoint.ToKMB()} {(data.type.Equals("play_bit") ? "PlayBits" : "Infinity Credits")}. Claiming this amount will cost Sui?", "CANCEL", null, "CONFIRM", () => { ClaimItem().Forget(); });
    }

    private async UniTaskVoid ClaimItem()
    {
        var respondData = await ReclaimItem(data.id);
        if (respondData.IsSuccess)
        {
            OnItemClaimSuccess?.Invoke(this);
        }
        else
        {
            // Other failure codes leave the row as it is, with no message.
            if (respondData.status_code == WBNetworkErrorCode.WB_NO_VALID_GAS)
            {
                PopupManager.ShowNotEnoughSUIPopup();
            }
        }
    }
    public static async UniTask<RespondJTokenData> ReclaimItem(string id)
    {
        var para = new Dictionary<string, object>
        {
            {"id",id}
        };
        return await NetworkManager.SendPostRequest<RespondJTokenData>(api_reclaim, para);
    }

}
