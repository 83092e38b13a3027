// Stand-in for Unity IAP's product catalog (UnityEngine.Purchasing.ProductCatalog), which is not available here:
// the catalog shipped with the game is the Resources text asset IAPProductCatalog (e.g. Resources/IAPProductCatalog.json),
// {"products":[{"id":"...","type":"Consumable"|0,"storeIDs":[{"store":"GooglePlay","id":"..."}]}]}; no file means an empty catalog.
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public class StoreID
    {
        public string store;
        public string id;

        public StoreID(string store, string id)
        {
            this.store = store;
            this.id = id;
        }
    }

    public class ProductCatalogItem
    {
        public string id;
        public ProductType type;
        internal readonly List<StoreID> storeIDs = new List<StoreID>();

        public ICollection<StoreID> allStoreIDs { get { return storeIDs; } }
    }

    public class ProductCatalog
    {
        internal readonly List<ProductCatalogItem> products = new List<ProductCatalogItem>();

        public ICollection<ProductCatalogItem> allProducts { get { return products; } }

        public static ProductCatalog LoadDefaultCatalog()
        {
            var catalog = new ProductCatalog();
            var asset = Resources.Load<TextAsset>("IAPProductCatalog");
            var text = asset == null ? null : asset.text;
            if (string.IsNullOrWhiteSpace(text)) return catalog;

            using (var doc = JsonDocument.Parse(text))
            {
                JsonElement list;
                if (!doc.RootElement.TryGetProperty("products", out list)) return catalog;
                foreach (var p in list.EnumerateArray())
                {
                    // Only id, type and store ids are read from each entry; Unity IAP's catalog
                    // also keeps fields such as descriptions and payouts, which are dropped here.
                    var item = new ProductCatalogItem { id = p.GetProperty("id").GetString() };
                    JsonElement e;
                    if (p.TryGetProperty("type", out e))
                        item.type = e.ValueKind == JsonValueKind.Number ? (ProductType)e.GetInt32() : (ProductType)System.Enum.Parse(typeof(ProductType), e.GetString(), true);
                    if (p.TryGetProperty("storeIDs", out e))
                        foreach (var s in e.EnumerateArray())
                            item.storeIDs.Add(new StoreID(s.GetProperty("store").GetString(), s.GetProperty("id").GetString()));
                    catalog.products.Add(item);
                }
            }
            return catalog;
        }
    }
}
