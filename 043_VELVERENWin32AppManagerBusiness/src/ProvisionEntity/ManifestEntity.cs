/*
 * Turns the server's manifest JSON into ProductProvisionEntity objects, each carrying its parsed
 * actions. GetManifestAsync first loads the stored packages. Then, for each manifest.product
 * element, it builds a product entity with GetProductProvisionEntity and converts that product's
 * action array with GetBaseProvisionEntities, which asks the parser factory for a parser for each
 * action type. The results are stored in ProductProvisionEntities and the same instance is
 * returned, so this object holds state between calls. Any exception during the run is logged and
 * yields null.
 */
namespace VELVEREN.Win32.AppManagerBusiness.ProvisionEntity
{
    using Core.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Helpers;
    using Newtonsoft.Json.Linq;
    using Parsers;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Logging;
    using Core.Business;

    public class ManifestEntity : IManifestEntity
    {
        private readonly IProvisionParserFactory provisionParserFactory;
        private readonly IProductProvisionBusiness productProvisionBusiness;

        public ManifestEntity(IProvisionParserFactory provisionParserFactory,
            IProductProvisionBusiness productProvisionBusiness)
        {
            this.provisionParserFactory = provisionParserFactory;
            this.productProvisionBusiness = productProvisionBusiness;
        }

        public ProductProvisionEntity[] ProductProvisionEntities { get; set; }

        /// <summary>
        /// Parse the manifest received from the server.
        /// </summary>
        public async Task<IManifestEntity> GetManifestAsync(string jsonString)
        {
            try
            {
                // Stored packages are loaded before parsing so that each product can be matched to
                // its saved record by package id.
                var productProvisionModel = await this.productProvisionBusiness.GetAllPackagesAsync()
                    .ConfigureAwait(false);

                // Each child of manifest.product is handled as its own product object. A missing
                // manifest or product token makes the chain throw, and the method returns null.
                var products = JObject.Parse(jsonString)
                    .SelectToken("manifest")
                    .SelectToken("product")
                    .ToList();
                var productProvisions = new List<ProductProvisionEntity>();
                foreach (var product in products)
                {
                    var jProductToken = JObject.Parse(product.ToString());
                    var productProvision = GetProductProvisionEntity(jProductToken, productProvisionModel);

                    var jActionList = jProductToken.SelectToken("action").ToList();
                    var actions = GetBaseProvisionEntities(jActionList);
                    // ActionRequests is filled even for products that GetProductProvisionEntity
                    // returned early in hidden mode.
                    productProvision.ActionRequests = actions.ToArray();

                    productProvisions.Add(productProvision);
                }

                // This is assigned only after every product has parsed, so a failure part way
                // through leaves the previous array in place.
                this.ProductProvisionEntities = productProvisions.ToArray();

                return this;
            }
            catch (Exception exception)
            {
                Log.Logger.LogError(exception, "Exception");
                return null;  
            }
        }

        /// <summary>
        /// Parse JSON and return ProductProvisionEntity.
        /// </summary>
        private ProductProvisionEntity GetProductProvisionEntity(JToken jProductToken, IList<ProductProvisionModel> productProvisionModel)
        {
            var productProvisionEntity = new ProductProvisionEntity();
            // @name, @version and @priority are required. A missing token throws, and so does a
            // non-numeric priority in int.Parse; either way the whole manifest parse ends with
            // null.
            productProvisionEntity.Name = jProductToken.SelectToken("@name").ToString();
            productProvisionEntity.Version = jProductToken.SelectToken("@version").ToString();
            productProvisionEntity.Priority = int.Parse(jProductToken.SelectToken("@priority").ToString());
            Log.Logger.LogDebug("JSON MESSAGE :{jProductToken}", jProductToken);
            if (jProductToken.SelectToken("@description") != null)
                productProvisionEntity.Description = jProductToken.SelectToken("@description").ToString();
            else
                productProvisionEntity.Description = string.Empty;

            // In hidden mode, each product whose priority is not 2 returns here. Its Id stays 0
            // and its Payload and ExistingProvisionPackage stay null, so IsVersionLatest reads
            // true. For example, priority 1 in hidden mode keeps only name, version, priority and
            // description.
            if (productProvisionEntity.Priority != 2 && RequestHandler.HiddenMode)
            {
                return productProvisionEntity;
            }

            productProvisionEntity.Id = int.Parse(jProductToken.SelectToken("@id").ToString());
            productProvisionEntity.Payload = jProductToken.SelectToken("action").ToString();

            if (productProvisionModel != null)
            {
                // Stored models are matched by PackageId against the manifest @id; if several
                // match, the first one wins.
                productProvisionEntity.ExistingProvisionPackage = productProvisionModel.FirstOrDefault(
                    model => model.PackageId == productProvisionEntity.Id);
            }

            // With no stored match, a fresh model is built from the manifest values, with Id null
            // and an empty InstallType. Its Version is left unset, so IsVersionLatest compares
            // against 0: manifest version "3" gives true and "0" gives false.
            if (productProvisionEntity.ExistingProvisionPackage == null)
            {
                productProvisionEntity.ExistingProvisionPackage = new ProductProvisionModel
                {
                    Id = null,
                    Name = productProvisionEntity.Name,
                    Paylaod = jProductToken.SelectToken("action").ToString(),
                    PackageId = productProvisionEntity.Id,
                    InstallType = string.Empty,
                    Priority = productProvisionEntity.Priority,
                    Description = productProvisionEntity.Description,
                    FailureDescription = productProvisionEntity.FailureDescription
                };
            }

            return productProvisionEntity;
        }

        private IList<BaseProvisionEntity> GetBaseProvisionEntities(IList<JToken> actions)
        {
            var baseProvisionEntityPackages = new List<BaseProvisionEntity>();

            foreach (var action in actions)
            {
                var jAction = JObject.Parse(action.ToString());
                // @type must exactly match a ProvisionEnum member name, because Enum.Parse here is
                // case-sensitive, and @critical must be an integer token. Otherwise the exception
                // reaches GetManifestAsync and the whole manifest yields null.
                var actionType = jAction.SelectToken("@type").ToString();
                CriticalActionEnum criticalAction = (CriticalActionEnum)(int)jAction.SelectToken("@critical");
                ProvisionEnum provisionType = (ProvisionEnum)(Enum.Parse(typeof(ProvisionEnum), actionType));

                var provisionParser = this.provisionParserFactory.CreateObject(provisionType);
                // Action types for which the factory returns no parser are dropped without a log,
                // so ActionRequests may hold fewer items than the manifest lists.
                if (provisionParser != null)
                {
                    var provision = provisionParser.ParseJson(action.ToString());
                    // Type and criticality are set after parsing because ParseJson fills only the
                    // type-specific fields. An entity from a failed parse is still added, with
                    // those type-specific fields unset.
                    provision.ProvisionEnum = provisionType;
                    provision.Critical = criticalAction;
                    baseProvisionEntityPackages.Add(provision);
                }
            }

            return baseProvisionEntityPackages;
        }
    }
}
