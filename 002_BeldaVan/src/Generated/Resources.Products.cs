namespace Generated;

static internal partial class Resources {
    internal static Product CreateProduct(Platform platform, ProductId id) {
        throw new NotImplementedException();
    }
}
