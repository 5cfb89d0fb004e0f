/*
 * Loads nextSceneName in the background while filling a slider and a percentage text, and is kept
 * alive across the scene change. A static sceneLoaded handler unsubscribes itself once a scene
 * named Main has loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;//这是2017版新加入的场景管理类，用来异步加载和新建场景或这让新场景变为活动场景
using System.Collections;
public class GameLoad : MonoBehaviour
{

    public Text progress;   //显示进度

    private float progressValue; //进度值
    public Slider slider;
    [Tooltip("下个场景的名字")]
    public string nextSceneName;// 场景名字

    private AsyncOperation async;

    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);//防止开启场景的时候当前场景被摧毁
    }

    void Start()
    {

        StartCoroutine("LoadScene");//开启协同
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private IEnumerator LoadScene()
    {
        async = SceneManager.LoadSceneAsync(nextSceneName);//开始异步加载场景

        async.allowSceneActivation = false;//异步加载完场景时先不加载场景
        while (!async.isDone)
        {

            // Unity's async progress stops at 0.9 while activation is held back, so 0.9 and above
            // is shown as complete; progress 0.45 shows "45 %". At 0.9 the text is replaced and
            // activation is allowed in the same step.
            if (async.progress < 0.9f)//异步加载场景最多加载完时0.9
            {
                progressValue = async.progress;
            }
            else
            {
                progressValue = 1;
            }
            slider.value = progressValue;
            progress.text = ((int)(slider.value * 100)) + " %";//显示加载进度
            if (progressValue >= 0.9)
            {
                progress.text = "按任意键继续";
                async.allowSceneActivation = true;//开启加载场景
            }


            yield return null;
        }


    }
    /// 
    /// 主场景加载后取消监听
    /// 
    static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {

        if (scene.name == "Main")
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
    }
}
