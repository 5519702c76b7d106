using System;
using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    /// <summary>
    /// Request to make a semi-product from recipes, moving stock between two warehouses.
    /// </summary>
    public class SemiProductCreationContainerDto : IDto
    {
        public int Id { get; set; }
        public int ArticulId { get; set; } // Артикул полуфабриката

        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// AcceptedAt and CanceledAt stay null until the matching state change.
        /// </summary>
        public DateTime? AcceptedAt { get; set; }
        public DateTime? CanceledAt { get; set; }
        public int Status { get; set; }        // SemanticStatus

        public int CreatedWorkerId { get; set; }
        public int? AcceptedWorkerId { get; set; }
        public int? WorkerCanceledId { get; set; }
        public int FromWarehouseId { get; set; } // Склад откуда брали продукты на основе рецептуры
        public int ToWarehouseId { get; set; }   // Склад куда записываем полуфабрикат
        public ICollection<SemiProductCreationDto> SemiProductCreations { get; set; }

        public string Url { get { return "SemiProductCreation"; } }
    }

    /// <summary>
    /// One recipe line of the container, with the quantity of semi-product to make.
    /// </summary>
    public class SemiProductCreationDto
    {
        public int Id { get; set; }
        public int ArticulId { get; set; } // Артикул из рецептура
        public decimal PortionYield { get; set; } // Выход порции рецептуры
        public decimal Count { get; set; } // Необходимое кол-во полуфабриката
        public int IngredientId { get; set; } // Продукт рецептуры
        public decimal SelfPrice { get; set; } // Себе стоимость полуфабриката(продукта рецептуры)
        public ICollection<SemiProductCreationItemDto> Items { get; set; } // Таблица с информацией по компантам продукта рецептуры
    }

    /// <summary>
    /// One component of a recipe line; TotalCount holds the recipe count multiplied by the needed
    /// semi-product count, e.g. 0.2 times 5 gives 1.
    /// </summary>
    public class SemiProductCreationItemDto
    {
        public int Id { get; set; }
        public int ArticulId { get; set; } // Артикул из рецептуры
        public decimal RecipeCount { get; set; } // кол-во продукта рецептуры
        public decimal TotalCount { get; set; } // Необходимо продукта рецептуры(умножить на полуфабрикат), 
        public decimal SelfPrice { get; set; } // Себе стоимость продукта рецептуры
        public int IngredientId { get; set; } // Артикул компонента рецептуры продукта рецептуры
    }
}
