using UnityEngine;
using UnityEngine.UI;

public class TestAddItemDynamic : MonoBehaviour
{
    public GameObject itemPrefab;
    public Transform itemContainer;
    public VerticalLayoutGroup allGamesGroup;
    public RectTransform content;

    public void AddItem(int numberOfItem)
    {

        for (int i = 0; i < numberOfItem; i++)
        {
            Instantiate(itemPrefab, itemContainer);
        }
        // Rebuild the inner group first, then the outer content, so the content size already
        // includes the new items this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(allGamesGroup.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(content);
    }


    void Update()
    {

    }
}
