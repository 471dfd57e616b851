/*
 * One node of the layout grid: a cell with a fresh Guid, flex sizing and a layout direction, kept
 * in private object fields that Json.NET writes out through JsonProperty. Rows and the grid derive
 * from it and set their direction through SetDirection, while plain cells keep a null direction.
 */
using Newtonsoft.Json;
using System;

namespace Valnonex.Pandora.BizLogic.ContentWidget.LayoutGenerator
{
	public class LayoutGridCell
	{
		[JsonProperty]
		public Guid Id { get; }
		
		[JsonProperty]
		private object Direction;
		
		[JsonProperty]
		private object MobileDirection;
		
		/// <summary>
		/// Written even when null, so fixed-size cells emit Flex as an explicit null.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Include)]
		private object Flex;
		
		[JsonProperty(NullValueHandling = NullValueHandling.Include)]
		private object MobileFlex;

		protected void SetDirection(LayoutGridDirection direction)
		{
			// None stores null in both fields rather than an enum value.
			if (direction == LayoutGridDirection.None)
			{
				Direction = null;
				MobileDirection = null;
			}
			else
			{
				Direction = direction;
				MobileDirection = direction;
			}
		}

		[JsonIgnore]
		public LayoutGridFlex FlexOption
		{
			// Flex is null after a cell is set to FixedSize, so null reads back as FixedSize.
			get => Flex == null ? LayoutGridFlex.FixedSize : (LayoutGridFlex) Flex;
			set
			{
				// FixedSize is written as null in both flex fields, which the getter maps back to
				// FixedSize.
				if (value == LayoutGridFlex.FixedSize)
				{
					Flex = null;
					MobileFlex = null;
				}
				else
				{
					Flex = value;
					MobileFlex = value;
				}
			}
		}

		public LayoutGridCell(LayoutGridFlex flexOption, LayoutGridDirection direction)
		{
			Id = Guid.NewGuid();
			FlexOption = flexOption;
			// Direction starts null here, and only SetDirection in a subclass constructor changes
			// it.
			Direction = null;
			MobileDirection = null;
		}

		public LayoutGridCell() : this(LayoutGridFlex.Flex, LayoutGridDirection.Vertical)
		{
		}
	}
}
