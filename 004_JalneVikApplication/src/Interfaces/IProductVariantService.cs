/*
 * Declares asynchronous operations on product variants: listing, label lines, barcode lookup,
 * find-or-create and saving a product's whole variant list.
 */
using JalneVik.Core.Entities;
using JalneVik.Application.DTOs;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalneVik.Application.Interfaces
{
    public interface IProductVariantService
    {
        Task<List<ProductVariant>> GetByProductAsync(int productId, bool includeInactive = false);
        Task<List<VariantLabelLine>> GetLabelLinesAsync(int productId);
        Task<List<VariantLabelLine>> GetLastReceivedOrderLinesAsync();
        Task<ProductVariant?> GetByBarcodeAsync(string barcode);
        Task<BarcodeOwner?> FindBarcodeOwnerAsync(string barcode, int? exceptVariantId = null);
        /// <summary>
        /// sizeId and colorId are nullable and size2Id and size3Id default to null, so a call may
        /// name any subset of these dimensions.
        /// </summary>
        Task<ProductVariant> GetOrCreateAsync(int productId, int? sizeId, int? colorId, int? size2Id = null, int? size3Id = null);
        Task<List<ProductVariant>> SaveVariantsAsync(int productId, List<ProductVariant> variants);
    }
}
