/*
 * Turns numeric status codes into a success flag. It logs each known code, and for failure codes
 * it also spawns a Tips prefab under the object named Canvas with a message for the user. The six
 * success codes return true; every failure code, and any code not listed, returns false.
 */
using UnityEngine;

// 类似Http状态码
public class HTTPStatusCode : MonoBehaviour {
  
   	// 200000范围状态码是登录相关
    public const int LOGIN_SUCCESS = 200101; 		// 登录成功

	// 201000范围状态码是注册相关
    public const int REGISTER_SUCCESS = 201101; 	// 注册成功
    public const int CHOICE_PLAYER_SUCCESS = 201102; // 选择角色成功
    public const int CREAT_PLAYER_SUCCESS = 201103; 	// 创建角色成功
    // 201500范围状态码是邮箱验证相关
    public const int SEND_CODE_SUCCESS = 201501; 	// 发送邮箱验证码成功

    // 204000范围状态码是角色相关
    public const int DELETE_PLAYER_SUCCESS = 204101; 	// 删除角色成功

    // 网络不通
    public const int NONE_NETWORK = 0;

	// 401000范围状态码是账号密码错误，登录相关
	public const int USER_NAME_ERROR = 401102; 	// 用户名不存在
	public const int USER_PASSWORD_ERROR = 401103; 	// 密码错误
	public const int USER_NAME_PASSWORD_ERROR = 401104; 	// 用户名或密码错误

	// 404000范围状态码是缓存未找到错误
	public const int NONE_DATA_ERROR = 404101; 	// 数据不存在
    public const int NONE_CACHE_ERROR = 404102; 	// 缓存数据不存在
	public const int WRITE_DATA_ERROR = 404103; 	// 写入数据失败
	
	// 422000范围状态码是字段验证相关
    public const int PARAMETER_ERROR = 4221000; 	// 参数错误
    public const int PARAMETER_NAME_ERROR = 4221002; 	// 参数错误 name 错误
    public const int PARAMETER_PASSWORD_ERROR = 4221003; 	// 参数错误 password 错误
    public const int PARAMETER_ALL_ERROR = 4221004; 	// 参数错误 name password 都错误
    public const int CODE_ERROR = 4221018; 	// 验证码错误 验证码有误

	/// <summary>
	/// Paired cases share one message: for example 4221002 and 401102 both show the phone-number
	/// message, and 4221003 and 401103 both show the password message.
	/// </summary>
	public static bool CheckStatusCode( int code ) {
		switch( code ) {
			case LOGIN_SUCCESS:
				Debug.Log( "登录成功" );
				return true;
			case REGISTER_SUCCESS:
				Debug.Log( "注册成功" );
				return true;
			case CHOICE_PLAYER_SUCCESS:
				Debug.Log( "选择角色成功" );
				return true;
			case CREAT_PLAYER_SUCCESS:
				Debug.Log( "创建角色成功" );
				return true;
			case SEND_CODE_SUCCESS:
				Debug.Log( "发送验证码成功" );
				return true;
			case DELETE_PLAYER_SUCCESS:
				Debug.Log( "删除角色成功" );
				return true;

			case NONE_NETWORK:
				Debug.LogError( "当前无网络" );
				// Needs a Tips prefab under Resources and an active object named Canvas, because
				// GameObject.Find returns null otherwise and reading its transform throws. The obj
				// declared here is scoped to the whole switch block, and the later cases assign it
				// before use.
				GameObject obj = Instantiate( Resources.Load<GameObject>("Tips"), GameObject.Find("Canvas").transform );
				obj.GetComponent<TipsUse>().Init( "当前无网络，请连接网络后重试。", Color.white );
				return false;

			case PARAMETER_NAME_ERROR: 
			case USER_NAME_ERROR:
				Debug.LogError( "用户名错误" );
				obj = Instantiate( Resources.Load<GameObject>("Tips"), GameObject.Find("Canvas").transform );
				obj.GetComponent<TipsUse>().Init( "手机号错误，请确认您的手机号。", Color.white );
				return false;
			case PARAMETER_PASSWORD_ERROR:
			case USER_PASSWORD_ERROR:
				Debug.LogError( "密码错误" );
				obj = Instantiate( Resources.Load<GameObject>("Tips"), GameObject.Find("Canvas").transform );
				obj.GetComponent<TipsUse>().Init( "密码错误，请确认您的密码。", Color.white );
				return false;
			case USER_NAME_PASSWORD_ERROR:
				Debug.LogError( "用户名或密码错误" );
				obj = Instantiate( Resources.Load<GameObject>("Tips"), GameObject.Find("Canvas").transform );
				obj.GetComponent<TipsUse>().Init( "手机号或密码错误，请确认后再次登录。", Color.white );
				// This case leaves the switch with break and so reaches the final return false
				// like the other failures.
				break;
			case PARAMETER_ALL_ERROR:
				Debug.LogError( "用户名或密码错误" );
				obj = Instantiate( Resources.Load<GameObject>("Tips"), GameObject.Find("Canvas").transform );
				obj.GetComponent<TipsUse>().Init( "帐号已经存在。", Color.white );
				return false;
			case NONE_DATA_ERROR:
				Debug.LogError( "不存在此数据" );
				obj = Instantiate( Resources.Load<GameObject>("Tips"), GameObject.Find("Canvas").transform );
				obj.GetComponent<TipsUse>().Init( "该数据不存在，请确认。", Color.white );
				return false;
			case NONE_CACHE_ERROR:
				Debug.LogError( "缓存中不存在此数据" );
				obj = Instantiate( Resources.Load<GameObject>("Tips"), GameObject.Find("Canvas").transform );
				obj.GetComponent<TipsUse>().Init( "无法校验该缓存，请联系客服。", Color.white );
				return false;
			case WRITE_DATA_ERROR:
				Debug.LogError( "写入数据失败" );
				obj = Instantiate( Resources.Load<GameObject>("Tips"), GameObject.Find("Canvas").transform );
				obj.GetComponent<TipsUse>().Init( "提交数据失败，请稍后再试。", Color.white );
				return false;
			case PARAMETER_ERROR:
				Debug.LogError( "参数错误" );
				obj = Instantiate( Resources.Load<GameObject>("Tips"), GameObject.Find("Canvas").transform );
				obj.GetComponent<TipsUse>().Init( "参数错误，请确认所有信息填写完毕。", Color.white );
				return false;
			case CODE_ERROR:
				Debug.LogError( "验证码错误" );
				obj = Instantiate( Resources.Load<GameObject>("Tips"), GameObject.Find("Canvas").transform );
				obj.GetComponent<TipsUse>().Init( "验证码错误，请输入正确的验证码。", Color.white );
				return false;
		}

		// Codes that are not listed log nothing and count as failure.
		return false;
	}
}
