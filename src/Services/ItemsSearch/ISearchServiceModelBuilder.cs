/*
 * Turns one scored search-service document into an ItemBase of the given vault; the example passes
 * one name dictionary to all its Build calls.
 */
using System.Collections.Generic;
using Altium.Sdk.DxpAppServer.Contracts.SearchService.DTO.Search.Response;
using VaultExplorer.Datalayer.Entities;

namespace VaultExplorer.Datalayer.Services.ItemsSearch
{
    public interface ISearchServiceModelBuilder
    {
        ItemBase Build(DXP.IEDMS_Vault vault, DtoScoredDocument searchServiceDocument, IList<string> ignoredParameters,
                       IDictionary<string, string> fullParameterNamesCache);
    }
}
