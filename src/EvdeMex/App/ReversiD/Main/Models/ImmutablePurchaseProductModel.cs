/*
 * Purchase product model built either from JSON or from explicit values. Its sale fields have
 * protected setters and are filled only by subclasses, as MutablePurchaseProductModel.SetSaleInfo
 * does.
 */
using System.Collections.Generic;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using System;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutablePurchaseProductModel : AppModel
	{
    static readonly Dictionary<int, int> PRODUCTS;

    public ImmutablePurchaseProductModel(JSONNode node)
		{
			Parse(node);
		}
    /// <summary>
    /// Builds a product without JSON. Every sale field keeps its default: IsSale false and the
    /// counts 0.
    /// </summary>
    public ImmutablePurchaseProductModel(int rId, string rName,  string rCatchPhrase, int rPrice, string rDescription, int rLabel)
    {
      this.Id = rId;
      this.Name = rName;
      this.CatchPhrase = rCatchPhrase;
      this.Price = rPrice;
      this.Description = rDescription;
      this.Label = rLabel;
    }

    public int Id { get; protected set; }
    public string Name { get; protected set; }
    public string Description { get; protected set; }
    public string CatchPhrase { get; protected set; }
    public int Price { get; protected set; }
    public int Label { get; protected set; }

    /// <summary>
    /// A label of 21 or more marks a special pack. For example, Label 21 gives true and Label 20
    /// gives false.
    /// </summary>
    public bool IsSpecialPack { get { return Label >= 21; } }

    // セール用
    public bool IsSale { get; protected set; }
    public double FromSaleTime { get; protected set; }
    public double ToSaleTime { get; protected set; }
    public int SaleTimes { get; protected set; }
    public int SaleRemainTimes { get; protected set; }
    public string SaleURL { get; protected set; }
    public SakashoProductType SaleType { get; protected set; }
		public override string ToString()
		{
			return string.Format("[ImmutablePurchaseProductModel: Id={0}, Name={1}, Description={2}, CatchPhrase={3}, Price={4}, Label={5}]", Id, Name, Description, CatchPhrase, Price, Label);
		}

		private void Parse(JSONNode node)
		{
      this.Id = ParseJSONValue<int>(node, "id", 0);
      this.Name = ParseJSONValue<string>(node, "name", string.Empty);
      // Removes a fixed parenthesised suffix from the name wherever it appears, so the displayed
      // name drops it.
      this.Name = this.Name.Replace("(逆転オセロニア)", string.Empty);
      this.CatchPhrase = ParseJSONValue<string>(node, "catchphrase", string.Empty);
      // Price is read as text. Only the literal "null" maps to 0, and every other value goes
      // through int.Parse, so it must be an integer string.
      var priceS = ParseJSONValue<string>(node, "price", string.Empty);
      if(priceS != "null")
      {
        this.Price = int.Parse(priceS);
      }else
      {
        this.Price = 0;
      }
      // Always empty after JSON parsing. SetSaleInfo in the mutable subclass is what later fills
      // it with the sale description.
      this.Description = string.Empty;
      this.Label = ParseJSONValue<int>(node, "label", 0);
    }
  }
}
