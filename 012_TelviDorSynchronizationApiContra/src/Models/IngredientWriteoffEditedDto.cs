namespace TelviDor.Synchronization.Api.Contracts.Models
{
    /// <summary>
    /// 	Описывает сущность для редактирования состава списания товара.
    /// </summary>
    public class IngredientWriteoffEditedDto
    {
        /// <summary>
        /// Both values are required at construction, so this type cannot be created without them.
        /// </summary>
        public IngredientWriteoffEditedDto(string comment, decimal count)
        {
            Comment = comment;
            Count = count;
        }

        /// <summary>
        ///		Коментарий к списанию товара.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        ///		Количество списания товара.
        /// </summary>
        public decimal Count { get; set; }
    }
}
