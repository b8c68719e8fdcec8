// Stands in for MobileAppTracking's MATItem: one item of a measured purchase.
public class MATItem
{
    public string name;
    public double unitPrice;
    public int quantity;
    public double revenue;
    public string attribute1;
    public string attribute2;
}
