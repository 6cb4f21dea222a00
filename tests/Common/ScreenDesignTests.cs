using Synotec.Common.ServiceModel.Screens;
using Xunit;

namespace Tests.Common
{
    public class ScreenDesignTests
    {
        [Fact]
        public void ListingDesign_ReadsTheDesignKeys_AndFindsItsControls()
        {
            var json = "{\"title\":\"Jobs\",\"controls\":[{\"type\":\"rowLine\",\"dataSource\":\"jobs\",\"dsTitleBind\":2,"
                     + "\"interaction\":{\"interactionType\":\"OpenScreen\",\"interactionScreen\":\"detail\"}},{\"type\":\"titleBar\"}]}";
            var design = ServiceStack.Text.JsonSerializer.DeserializeFromString<ListingDesign>(json);

            Assert.Equal("Jobs", design.Title);
            Assert.Equal(ListingDesignControlType.titleBar, design.GetTitleBar().Type);
            Assert.Equal(2, design.GetRowLine().DSTitleBind);
            Assert.Equal("detail", design.GetRowLine().Interaction.InteractScreen);
            Assert.Null(design.GetFilterBar());
        }
    }
}
