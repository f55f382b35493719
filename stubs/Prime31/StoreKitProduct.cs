// Stand-in for Prime31's StoreKitProduct (a store product description); only used as a list element type.
public class StoreKitProduct
{
}
