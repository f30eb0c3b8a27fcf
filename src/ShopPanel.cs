using UnityEngine;

/// <summary>
/// Scrolled area with no behaviour of its own beyond ScrolledArea.
/// </summary>
public class ShopPanel : ScrolledArea {

}
