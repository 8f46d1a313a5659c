/*
 * Builds a licensing API URL from ProductInfoParameters, fetches it with an HTTP GET as JSON, and
 * deserializes the reply into ProductInformation. A failed request is logged and gives null.
 */
using System.Net;
using System.Net.Http;
using System.Text;

namespace GalroLio.CorpServices.Activation
{
    public class ProductInfoClient
    {
        public static ProductInformation GetProductInfo(ProductInfoParameters parameters)
        {
            StringBuilder sb = new StringBuilder();
            // An empty or whitespace Host falls back to a built-in default host. The scheme is
            // https in both cases.
            sb.Append($"https://{(string.IsNullOrWhiteSpace(parameters.Host) ? "licensing.vendor.example" : parameters.Host)}/api");
            // When both ProductId and Alias are set, the path is /products/{id}/{alias} plus an
            // optional key segment; for example id P1, alias pro and key K give
            // .../api/products/P1/pro/K. Otherwise the path is /licenses/product/ followed by the
            // key, which is appended even when empty.
            if (!string.IsNullOrWhiteSpace(parameters.ProductId) && !string.IsNullOrWhiteSpace(parameters.Alias))
            {
                sb.Append($@"/products/{parameters.ProductId}/{parameters.Alias}");
                if (!string.IsNullOrEmpty(parameters.LicenseActivateKey))
                {
                    sb.Append($@"/{parameters.LicenseActivateKey}");
                }
            }
            else
            {
                sb.Append(@"/licenses/product/");
                sb.Append(parameters.LicenseActivateKey);
            }

            return GetProductInfo(sb.ToString());
        }
        private static ProductInformation GetProductInfo(string url)
        {
            bool status = CommonHelpers.CommonWeb.RequestJson(url, HttpMethod.Get, out HttpStatusCode? httpStatus, out string jsonResponse);
            if ( !status )
            {
                Logger.Error($"ProductInfoClient.GetProductInfo failed; HTTStatusCode: {( httpStatus == null ? "null" : httpStatus.Value.ToString() )}, response: {jsonResponse}");
                return null;
            }

            return ProductInformation.Deserialize(jsonResponse);
        }
    }

    public class ProductInfoParameters
    {

        public string ProductId { get; set; }
        public string Alias { get; set; }
        public string LicenseActivateKey { get; set; }
        public string Host { get; set; }
    }
}
