/*
 * Fetches tag definitions from a remote HTTP service and returns them as domain objects. GetAll
 * sends a GET with a bearer Authorization header to a URL read from configuration. It then
 * deserializes the JSON body through the nested SilverbackTagCollection.
 */
using Valnonex.UEMConsole.Contracts.Services.Silverback;
using Valnonex.UEMConsole.Domain.Models.Silverback;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System;

namespace Valnonex.UEMConsole.BizLogic.Services.Silverback
{
    public class SilverbackTagService : ISilverbackTagService
    {
        #region Public Methods

        public IEnumerable<SilverbackTagDomain> GetAll()
        {
            HttpClient client = new HttpClient();
            // The header is set on a new client on each call, so every request carries it.
            client.DefaultRequestHeaders.Add("Authorization", "Bearer <API_TOKEN>");

            // The URL comes from the SilverbackTagsUrl setting, with the second argument as the
            // default; .Result blocks until the body arrives and wraps failures in
            // AggregateException.
            string data = client.GetStringAsync(talnerex.SPS.Config.Provider.Settings.GetString("SilverbackTagsUrl", "https://mdm-test.example/api/v1/tags")).Result;
            var result = JsonConvert.DeserializeObject<SilverbackTagCollection>(data);
            return result.TagDefinitions;
        }

        public SilverbackTagDomain Get(string id)
        {
            throw new NotImplementedException();
        }

        public void Insert(SilverbackTagDomain item)
        {
            throw new NotImplementedException();
        }

        public void Update(SilverbackTagDomain item)
        {
            throw new NotImplementedException();
        }

        public void Delete(string id)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<SilverbackTagDomain> Get(IEnumerable<string> ids)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Matches a response shaped as an object holding a TagDefinitions array.
        /// </summary>
        class SilverbackTagCollection
        {
            public List<SilverbackTagDomain> TagDefinitions { get; set; }
        }
        #endregion
    }
}
