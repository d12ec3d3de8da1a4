using ELNERA.Localization;
using ELNERA.XRPlatform;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ELNERA.Tests
{
    public class InputValidationTests : LicenseSceneTest
    {
        private static InputErrorDisplay Errors(TMP_InputField input) => input.GetComponent<ValidatedInput>().ErrorsDisplay;
        private static string Message(string code) => ("• {Text.Validation." + code + "}").GetLocalizedText();

        [Fact]
        public void RegisterShowsTheFirstFailedRuleOfEveryInvalidFieldAndSendsNothing()
        {
            StartScene();
            UI.SetView("Register");
            var view = UI.RegisterView;
            view.NameInput.text = " ";
            view.PassInput.text = "abcdefgh";
            view.ConfirmPassInput.text = "ABCDEFGH";

            view.RegisterButton.onClick.Invoke();

            Assert.False(Loading.IsVisible);
            Assert.Equal(Message("EMAIL.NotEmpty"), Errors(view.EmailInput).ErrorsText.text);
            Assert.True(view.EmailInput.GetComponent<Outline>().enabled);
            Assert.False(Errors(view.NameInput).gameObject.activeSelf); // whitespace is not empty
            Assert.Equal(Message("PASS.MustContain"), Errors(view.PassInput).ErrorsText.text);
            Assert.Equal(Message("CONFIRM_PASS.MustMatch"), Errors(view.ConfirmPassInput).ErrorsText.text);

            view.EmailInput.text = "a@b.com";
            Assert.True(view.EmailInput.Validate());
            Assert.False(Errors(view.EmailInput).gameObject.activeSelf);
            Assert.False(view.EmailInput.GetComponent<Outline>().enabled);
        }

        [Theory]
        [InlineData("abc1", "PASS.Length")]       // length is checked before the digit rule
        [InlineData("abcdefg", "PASS.Length")]
        [InlineData("abcdefgh", "PASS.MustContain")]
        [InlineData("abcdefg1", null)]
        public void ThePasswordRulesRunInOrder(string password, string error)
        {
            StartScene();
            var input = UI.RegisterView.PassInput;
            input.text = password;

            Assert.Equal(error == null, input.Validate());
            if (error != null) Assert.Equal(Message(error), Errors(input).ErrorsText.text);
        }

        [Fact]
        public void LengthBoundsAreInclusiveAndEmptyAlwaysFails()
        {
            StartScene();
            var length = UI.RegisterView.PassInput.GetComponent<LengthValidator>();
            length.ValidateMin = false;
            length.ValidateMax = true;
            length.MaxLength = 3;

            Assert.False(length.IsValid(""));
            Assert.True(length.IsValid("abc"));
            Assert.False(length.IsValid("abcd"));
        }

        [Fact]
        public void MustContainTakesItsCharactersAsARegexClass()
        {
            StartScene();
            var contain = UI.RegisterView.PassInput.GetComponent<MustContainValidator>();
            contain.Characters = "A-Z";

            Assert.False(contain.IsValid("abc1"));
            Assert.True(contain.IsValid("abC"));
        }

        [Fact]
        public void AFieldWithoutValidatedInputIsInvalid()
        {
            StartScene();
            var plain = new GameObject("Plain", typeof(RectTransform)).AddComponent<TMP_InputField>();
            plain.text = "anything";

            Assert.False(plain.Validate());
        }
    }
}
