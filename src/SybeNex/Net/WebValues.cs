/*
 * Holds the string values sent to the web service: remote method names, content types and
 * authorization scheme prefixes. Every entry is static readonly, so it is set once when the class
 * is first used and cannot be reassigned. Unlike a const, it is read at run time rather than
 * copied into calling code.
 */
namespace SybeNex.Net
{
	public static class WebValues
	{
		/// <summary>
		/// Field names and the strings they hold do not always line up. For example,
		/// METHOD_SEND_CSR holds "ChangeStatusResource" and METHOD_SEND_HIFIVE holds
		/// "SendHighFive", so search by value when tracing a call.
		/// </summary>
		public static readonly string METHOD_LOGIN = "Login";
		public static readonly string METHOD_GET_GROUPS = "GetUserGroups";
		public static readonly string METHOD_REGISTER = "Register";
		public static readonly string METHOD_FORGOT_PW = "ForgotPassword";
		public static readonly string METHOD_GET_USERINFO = "GetUserInfo";
		public static readonly string METHOD_GET_SCORES = "GetScores";
		public static readonly string METHOD_SEND_SCORE = "SendScore";
		public static readonly string METHOD_SEARCH_GAMES = "SearchGames";
		public static readonly string METHOD_GET_RESOURCES = "GetResources";
		public static readonly string METHOD_GET_GAME_INFO = "GetGameInformation";
		public static readonly string METHOD_GET_KIDS = "GetKids";
		/// <summary>
		/// These two fields are spelled METHOD_GET_ClASSES and METHOD_GET_ClASSES_TYPES; their
		/// values read GetClasses and GetClassesTypes.
		/// </summary>
		public static readonly string METHOD_GET_ClASSES = "GetClasses";
		public static readonly string METHOD_GET_ClASSES_TYPES = "GetClassesTypes";
		public static readonly string METHOD_GET_REFLECTIONS = "GetReflections";
		public static readonly string METHOD_SEND_REFLECTIONS = "SendReflections";
		public static readonly string METHOD_GET_GRADES = "GetGrades";
		public static readonly string METHOD_ADD_CLASS = "AddClass";
		public static readonly string METHOD_GET_BENCHMARKS = "GetBenchmarks";
		public static readonly string METHOD_GET_BENCHMARKS_LEVELS = "GetBenchmarksLevels";
		public static readonly string METHOD_GET_GRADE_SUBJECTS = "GetGradeSubjects";
		public static readonly string METHOD_SEND_HIFIVE = "SendHighFive";
		public static readonly string METHOD_ADD_KID = "AddKid";
		public static readonly string METHOD_SEND_USER_INFO = "SendUserInfo";
		public static readonly string METHOD_EDIT_KID = "EditKid";
		/// <summary>
		/// The learning-object operations are abbreviated LO in field names but spelled out in full
		/// in the values.
		/// </summary>
		public static readonly string METHOD_CREATE_LO = "CreateLearningObject";
		public static readonly string METHOD_GET_APPROVER_LIST = "GetApproverList";
		public static readonly string METHOD_SEND_APPROVER = "SendApprover";
		public static readonly string METHOD_EDIT_LO = "EditLearningObject";
		public static readonly string METHOD_DELETE_LO = "DeleteLearningObject";
		public static readonly string METHOD_CREATE_LO_QUESTION = "CreateLearningObjectQuestion";
		public static readonly string METHOD_EDIT_LO_QUESTION = "EditLearningObjectQuestion";
		public static readonly string METHOD_DELETE_LO_QUESTION = "DeleteLearningObjectQuestion";
		public static readonly string METHOD_ASSIGN_LO = "AssignLearningObject";
		public static readonly string METHOD_CREATE_PAGE = "CreatePage";
		public static readonly string METHOD_EDIT_PAGE = "EditPage";
		public static readonly string METHOD_DELETE_PAGE = "DeletePage";
		public static readonly string METHOD_GET_ASSIGNMENTS = "GetAssignments";
		public static readonly string METHOD_COMPLETE_ASSIGNMENT = "CompleteAssignment";
		public static readonly string METHOD_SEND_CSR = "ChangeStatusResource";
		public static readonly string METHOD_SEARCH_GRAPHICS_BANK = "SearchGraphicsBank";
		public static readonly string METHOD_SEARCH_APPROVER = "SearchApprover";
		public static readonly string METHOD_GET_GRAPHICS_BANK_CATAGORIES = "GetGraphicsBankCatagories";
		public static readonly string METHOD_GET_ACCESS_TOKEN_FOR_AUTH_USER = "GetAccessTokenForAuthUser";
		/// <summary>
		/// Only the form-encoded type carries a charset parameter; the JSON type has none.
		/// </summary>
		public static readonly string CONTENT_TYPE_JSON = "application/json";
		public static readonly string CONTENT_TYPE_XFORM = "application/x-www-form-urlencoded;charset=UTF-8";
		/// <summary>
		/// Both prefixes end in a space so a credential can be appended directly. For example,
		/// OAUTH_BEARER + "abc" gives "Bearer abc".
		/// </summary>
		public static readonly string OAUTH_BASIC = "Basic ";
		public static readonly string OAUTH_BEARER = "Bearer ";
		
		
		
	}
}
