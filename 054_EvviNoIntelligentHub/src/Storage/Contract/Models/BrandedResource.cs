/*
 * Stores one branding value by name and ResourceType, with an image path and value text. Id is the
 * entity key.
 */
using EvviNo.IntelligentHub.Storage.Contract.Models;
using System.ComponentModel.DataAnnotations;

namespace EvviNo.IntelligentHub.Storage.Contract.Models
{
	public class BrandedResource
	{
		[Key]
		public int Id { get; set; }

		public string ImagePath { get; set; }
		public string Name { get; set; }
		public ResourceType ResourceType { get; set; }
		public string Value { get; set; }

		public BrandedResource()
		{
		}
	}
}
