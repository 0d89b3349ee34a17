/*
 * Defines the output channels a message can go out on and maps each one to and from a lowercase
 * text name, such as "sms" or "iphone". The two converter methods mirror each other for every
 * member except Kommune. Both fall back to Email, or its name "e-mail", when nothing matches.
 */
namespace Cylerio.ASE.CommonLibrary
{
	/// <summary>
	/// Members take the values 0 to 8 in the order they are declared. Inserting or reordering
	/// members changes those numbers.
	/// </summary>
	public enum OutputType
	{
		/// <summary>
		/// Email is member 0, so it is also the value of default(OutputType).
		/// </summary>
		Email,
		Sms,
		Smartphone,
		SocialMediaAccount,
		Iphone,
		Android,
        Twitter,
        Facebook,
        Kommune
	}

    public class OutputTypeConverter
    {
        /// <summary>
        /// Kommune, and any integer cast to OutputType outside the declared members, has no case
        /// and keeps the initial "e-mail". Converting that text back with StringToOutputType
        /// therefore gives Email, not the original value.
        /// </summary>
        public static string OutputTypeToString(OutputType outputType)
        {
            string outputTypeAsString = "e-mail";
            switch (outputType)
            {
                case OutputType.Email:
                    outputTypeAsString = "e-mail";
                    break;
                case OutputType.Sms:
                    outputTypeAsString = "sms";
                    break;
                case OutputType.Smartphone:
                    outputTypeAsString = "smartphone";
                    break;
                case OutputType.Android:
                    outputTypeAsString = "android";
                    break;
                case OutputType.Iphone:
                    outputTypeAsString = "iphone";
                    break;
                case OutputType.SocialMediaAccount:
                    outputTypeAsString = "socialmediaaccount";
                    break;
                case OutputType.Facebook:
                    outputTypeAsString = "facebook";
                    break;
                case OutputType.Twitter:
                    outputTypeAsString = "twitter";
                    break;
            }
      
            return outputTypeAsString;
        }

        public static OutputType StringToOutputType(string input)
        {
            var outputType = OutputType.Email;

            // Matching is exact and case-sensitive: "SMS", " sms", null, "kommune" or any unknown
            // text all return Email, the same as "e-mail".
            switch (input)
            {
                case "e-mail":
                    outputType = OutputType.Email;
                    break;
                case "sms":
                    outputType = OutputType.Sms;
                    break;
                case "smartphone":
                    outputType = OutputType.Smartphone;
                    break;
                case "android":
                    outputType = OutputType.Android;
                    break;
                case "iphone":
                    outputType = OutputType.Iphone;
                    break;
                case "socialmediaaccount":
                    outputType = OutputType.SocialMediaAccount;
                    break;
                case "facebook":
                    outputType = OutputType.Facebook;
                    break;
                case "twitter":
                    outputType = OutputType.Twitter;
                    break;
            }

            return outputType;
        }
    }
}
