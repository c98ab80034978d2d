namespace JalneVik.Desktop.Messages
{
    /// <summary>
    /// A product changed (saved, restored, or its promotions changed on the host).
    /// </summary>
    public class ProductUpdatedMessage
    {
        public int ProductId { get; }

        public ProductUpdatedMessage(int productId)
        {
            ProductId = productId;
        }
    }
}
