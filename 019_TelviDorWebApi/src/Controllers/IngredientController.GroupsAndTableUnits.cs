/*
 * Returns every ingredient as a DTO together with its group and its table units. Ingredients and
 * groups are each loaded whole into memory first, and each ingredient's group is then matched by
 * id in memory. Table units are fetched from the context with one query per ingredient. The
 * projection is lazy, so those queries run only when the returned sequence is enumerated, after
 * this method has returned.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.WebApi.Attributes;
using TelviDor.WebApi.Extenstions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers
{
    public partial class IngredientController : BaseController
    {
        [HttpGet]
        public async Task<IEnumerable<IngredientDto>> GetAll()
        {
            // Reads the full ingredient set with no filter or paging.
            var ingredientsList = await _dbContext.Ingredients.ToListAsync();
            // Groups are read once, so finding each ingredient's group is an in-memory scan rather
            // than a query per ingredient.
            var groupList = await _dbContext.IngredientGroups.ToListAsync();
            var ingredients = ingredientsList.Select(ing =>
            {
                // An ingredient whose GroupId matches no loaded group makes this null, and
                // Group below is then left null.
                var group = groupList.FirstOrDefault(x => x.Id == ing.GroupId);
                // TableUnits runs its own query filtered by IngredientId each time an element is
                // produced, and an ingredient with no units gets an empty list.
                return new IngredientDto
                {
                    Id = ing.Id,
                    Title = ing.Title,
                    UnitType = ing.UnitType,
                    IngredientType = ing.IngredientType,
                    SelfPrice = ing.SelfPrice,
                    Тoleration = ing.Toleration,
                    IngredientSource = ing.IngredientSource,
                    StorageType = ing.StorageType,
                    DiscardageType = ing.DiscardageType,
                    Fat = TryParse(ing.Fat),
                    Belok = TryParse(ing.Belok),
                    Carbohydrates = TryParse(ing.Carbohydrates),
                    FatCompensationPercentage = ing.FatCompensationPercentage,
                    Group = group == null ? null : new IngredientGroupDto
                    {
                        Id = group.Id,
                        Title = group.Title,
                        IsActive = group.IsActive
                    },
                    TableUnits = _dbContext.IngredientTableUnits
                        .Where(x => x.IngredientId == ing.Id)
                        .Select(x => new IngredientTableUnitDto
                        {
                            Id = x.Id,
                            Title = x.Title,
                            Quantity = x.Quantity,
                            Weight = x.Weight
                        })
                        .ToList()
                };
            });
            // The Select is not materialized, so every TableUnits query above runs later, when
            // this sequence is enumerated.
            return ingredients;
        }
    }
}
