/*
 * Holds the field and header names used when building requests to the web service, as static
 * readonly strings so every request spells each key the same way. Most are lowercase snake_case
 * field names. JWTOKEN_GET and CONTENT_TYPE instead equal standard HTTP header names, and
 * METHOD_NAME uses PascalCase.
 */
using System;

namespace SybeNex.Net
{
	public static class WebKeys
	{
		public static readonly string USERNAME = "username";
		public static readonly string PASSWORD = "password";
		/// <summary>
		/// There are two keys for the token. JWTOKEN_POST is the plain field name "token".
		/// JWTOKEN_GET equals the standard Authorization header, whose Bearer-scheme value starts
		/// with WebValues.OAUTH_BEARER.
		/// </summary>
		public static readonly string JWTOKEN_POST = "token";
		public static readonly string JWTOKEN_GET = "Authorization";
		public static readonly string NAME_FIRST = "firstname";
		public static readonly string NAME_LAST = "lastname";
		public static readonly string EMAIL = "email";
		public static readonly string GROUP_ID = "group_id";
		public static readonly string GRADE_ID = "grade_id";
		public static readonly string USER_LANGUAGE = "lang";
		public static readonly string GAME_ID = "game_id";
		public static readonly string SCORE = "score";
		public static readonly string APP_NAME = "app_name";
		public static readonly string SEARCH_MY_GAMES = "my_games";
		public static readonly string SEARCH_MY_RESOURCES = "my_resources";
		/// <summary>
		/// The search keys use short names (gid, lid) that differ from GRADE_ID and LANGUAGE_ID, so
		/// the two sets are not interchangeable.
		/// </summary>
		public static readonly string SEARCH_GRADE_ID = "gid";
		public static readonly string SEARCH_LANGUAGE_ID = "lid";
		/// <summary>
		/// KEYWORD and KEYWORDS differ only by the trailing s and are two distinct field names.
		/// </summary>
		public static readonly string SEARCH_KEYWORD = "keyword";
		public static readonly string SEARCH_KEYWORDS = "keywords";
		public static readonly string RESOURCE_ID = "resource_id";
		public static readonly string CLASS_NAME = "class_name";
		public static readonly string CLASS_DESCRIPTION = "class_description";
		public static readonly string CLASS_TYPE_ID = "class_type_id";
		/// <summary>
		/// USER holds "myuser", which is separate from USER_ID and USER_IDS.
		/// </summary>
		public static readonly string USER = "myuser";
		public static readonly string CLASS_ID = "class_id";
		public static readonly string LEARNING_TRACK_ID = "learning_track_id";
		public static readonly string READING_BENCHMARK_ID = "reading_benchmark_id";
		public static readonly string READING_LEVEL_ENGLISH_ID = "reading_level_english_id";
		public static readonly string READING_LEVEL_SPANISH_ID = "reading_level_spanish_id";
		public static readonly string MATH_LEVEL_ENGLISH_ID = "math_level_english_id";
		public static readonly string MATH_LEVEL_SPANISH_ID = "math_level_spanish_id";
		/// <summary>
		/// These values keep an uppercase prefix, so a lowercased copy would be a different key.
		/// </summary>
		public static readonly string ELA_LEVEL_ID = "ELA_level_id";
		public static readonly string SLA_LEVEL_ID = "SLA_level_id";
		public static readonly string STUDENT_ID = "student_id";
		public static readonly string TITLE = "title";
		public static readonly string TYPE_ID = "type_id";
		public static readonly string DESCRIPTION = "description";
		public static readonly string LANGUAGE_ID = "language_id";
		public static readonly string SUBJECT_ID = "subject_id";
		/// <summary>
		/// STATUS holds the field name "status_id". It is unrelated to the "STATUS" response header
		/// that WebAssistant reads.
		/// </summary>
		public static readonly string STATUS = "status_id";
		public static readonly string QUESTION_TYPE = "question_type";
		public static readonly string ANSWER_TYPE = "answer_type";
		public static readonly string DIFFICULTY_LEVEL = "difficulty_level";
		public static readonly string ORDER = "order";
		public static readonly string CORRECT_ANSWER_TEXT = "correct_answer_text";
		public static readonly string INCORRECT_ANSWER_TEXT = "incorrect_answer_text";
		public static readonly string MESSAGE = "message";
		public static readonly string INCORRECT_ANSWER_MESSAGE = "incorrect_answer_message";
		public static readonly string QUESTION_ID = "question_id";
		public static readonly string USER_IDS = "user_ids";
		public static readonly string USER_ID = "user_id";
		public static readonly string DATE = "date";
		public static readonly string CATEGORY_ID = "category_id";
		public static readonly string BASE64_ICON = "base64_icon";
		public static readonly string BASE64_AUDIO = "base64_audio";
		public static readonly string CORRECT_ANSWERS = "correct_answers";
		public static readonly string INCORRECT_ANSWERS = "incorrect_answers";
		public static readonly string TEXT = "text";
		public static readonly string REFLECTION = "reflection";
		public static readonly string METHOD_NAME = "MethodName";
		/// <summary>
		/// Matching content-type values live in WebValues as CONTENT_TYPE_JSON and
		/// CONTENT_TYPE_XFORM.
		/// </summary>
		public static readonly string CONTENT_TYPE = "Content-Type";

	}
}
