using System;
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
            Assert.Contains("EMAIL.NotEmpty", Errors(view.EmailInput).ErrorsText.text, StringComparison.OrdinalIgnoreCase);
            Assert.True(view.EmailInput.GetComponent<Outline>().enabled);
            Assert.False(Errors(view.NameInput).gameObject.activeSelf); // whitespace is not empty
            Assert.Contains("PASS.MustContain", Errors(view.PassInput).ErrorsText.text, StringComparison.OrdinalIgnoreCase);
            Assert.Contains("CONFIRM_PASS.MustMatch", Errors(view.ConfirmPassInput).ErrorsText.text, StringComparison.OrdinalIgnoreCase);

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
            if (error != null) Assert.Contains(error, Errors(input).ErrorsText.text, StringComparison.OrdinalIgnoreCase);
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
