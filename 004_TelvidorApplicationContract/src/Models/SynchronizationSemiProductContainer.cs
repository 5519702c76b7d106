/*
 * Settable container for semi-product production between two warehouses. Each creation names the
 * produced ingredient and count and lists item ingredients, each with a count and a recipe consume
 * count.
 */
using System;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models;

public class SynchronizationSemiProductContainer
{
    public int Id
    {
        get;
        set;
    }

    public DateTime Date
    {
        get;
        set;
    }

    public int WorkerId
    {
        get;
        set;
    }

    public int FromWarehouseId
    {
        get;
        set;
    }

    public int ToWarehouseId
    {
        get;
        set;
    }

    /// <summary>
    /// A List, while Items below is an ICollection, and either one is null until set.
    /// </summary>
    public List<SynchronizationSemiProductCreation> SemiProductCreations
    {
        get;
        set;
    }

}

public class SynchronizationSemiProductCreation
{

    public int Id
    {
        get;
        set;
    }

    public int IngredientId
    {
        get;
        set;
    }

    public decimal Count
    {
        get;
        set;
    }

    public ICollection<SynchronizationSemiProductCreationItem> Items
    {
        get;
        set;
    }
}

public class SynchronizationSemiProductCreationItem
{
    public int Id
    {
        get;
        set;
    }

    /// <summary>
    /// RecipeConsumeCount and Count are both kept, and no relation between them is computed here.
    /// </summary>
    public decimal RecipeConsumeCount
    {
        get;
        set;
    }

    public decimal Count
    {
        get;
        set;
    }

    public int IngredientId
    {
        get;
        set;
    }
}
