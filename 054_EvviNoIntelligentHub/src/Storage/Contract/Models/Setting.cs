/*
 * Stores one key and value string pair, with Id as the entity key.
 */
using System.ComponentModel.DataAnnotations;
namespace EvviNo.IntelligentHub.Storage.Contract.Models
{
	public class Setting
	{
		[Key]
		public int Id { get; set; }
		public string Key { get; set; }
		public string Value { get; set; }
	}
}
