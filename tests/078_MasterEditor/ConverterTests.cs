using System;
using Converters;
using MasterEditor.RestrictionsService;
using MasterEditor.WifiService;
using Xunit;

namespace Tests.MasterEditorApp
{
    /// <summary>
    /// The lists of the pages' choice boxes: enum values shown by their EnumStringLibrary text and
    /// read back to the value, and the ratings of the chosen region only.
    /// </summary>
    public class ConverterTests
    {
        [Fact]
        public void Enum_value_is_shown_by_its_library_text_and_read_back()
        {
            var converter = new EnumValuesConverter();
            object text = converter.Convert(WifiPayload.Encryption.WPA_WPA2, typeof(object), null, null);
            Assert.Equal("WPA / WPA2", text);
            Assert.Equal("WPA_WPA2", converter.ConvertBack(text, typeof(WifiPayload.Encryption), null, null));
        }

        [Fact]
        public void Ratings_offer_the_chosen_region_without_its_prefix_and_read_back_with_it()
        {
            Assert.Equal("United States", new EnumValuesConverter().Convert(RestrictionsPayload.Region.US, typeof(object), null, null));
            Assert.Equal(new object[] { "Allow All Movies", "Don't Allow Movies", "G", "NC17", "PG", "PG13", "R" },
                RegionBasedEnumValuesConverter.GetValues(typeof(RestrictionsPayload.MovieRestrictionRating), "United States"));
            var converter = new RegionBasedEnumValuesConverter();
            Assert.Equal("PG13", converter.Convert(RestrictionsPayload.MovieRestrictionRating.US_PG13, typeof(object), "United States", null));
            Assert.Equal("US_PG13", converter.ConvertBack("PG13", typeof(RestrictionsPayload.MovieRestrictionRating), "United States", null));
        }

        [Fact]
        public void Ratings_of_a_region_are_offered_and_read_back_before_any_region_was_shown()
        {
            var cache = (System.Collections.IDictionary)typeof(EnumValuesConverter).Assembly.GetType("Converters.EnumValueCache").GetField("Cache").GetValue(null);
            cache.Remove(typeof(RestrictionsPayload.Region));
            Assert.Equal(new object[] { "Allow All Movies", "Don't Allow Movies", "G", "NC17", "PG", "PG13", "R" },
                RegionBasedEnumValuesConverter.GetValues(typeof(RestrictionsPayload.MovieRestrictionRating), "United States"));
            cache.Remove(typeof(RestrictionsPayload.Region));
            Assert.Equal("US_PG13", new RegionBasedEnumValuesConverter().ConvertBack("PG13", typeof(RestrictionsPayload.MovieRestrictionRating), "United States", null));
        }
    }
}
