namespace Core.Model
{
    /// <summary>
    /// One action of a provisioning package, held in <see cref="ProductProvisionModel.ProductActions"/>.
    /// </summary>
    public class ProductActionModel
    {
    }
}
