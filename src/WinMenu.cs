/*
 * Builds and runs the stage-clear results screen. On the first Start it places the GUI elements by
 * scaling positions from an 800x480 layout to the size in Constants. It reads the player's level
 * progress and two other lines from player1.txt, and takes the stage results from the
 * PermanentVariable object. Two seconds after setup, a new touch from finger 0 starts an async
 * load of scene 1, and Update then animates a "loading" label.
 */
using UnityEngine;
using System;
using System.IO;

[Serializable]
public class WinMenu : MonoBehaviour
{
    /// <summary>
    /// Guards Start so the layout, file read and sound setup run only once.
    /// </summary>
    public bool firstTime=true;

    public GUIText title;
    public GUITexture background;
    public GUIText[] info_text;
    public GUIText[] info_value;
    public GUIText percentage;
    
    public bool loading=false;

    public float pressTimer;
    public AsyncOperation loadingOperation;
    public SoundPlayer soundPlayer;

    public PermanentVariable permanentVariable;

    void Start()
    {
        if (firstTime == true)
        {
            firstTime=false;
            background=updateUIPosition(0,0,800,480,"Background");
            
            updateUIPosition(107,37,586,407,"win");
            title=updateTextPosition(135,397,"stage_text");
            // Each pair is an x,y position in the 800x480 layout, matched by index to the objects
            // named info_text1, info_text2 and so on.
            int[][] info_text_position ={new int[] { 135,375},new int[] { 250,375},new int[] { 200,355},new int[] { 400,355},
            new int[] { 130,322},new int[] { 130,279},new int[] { 130,228},new int[] { 130,180},new int[] { 130,133},
            new int[] { 270,60},};
            int[][] info_value_position ={new int[] { 180,375},new int[] { 280,375},new int[] { 300,355},new int[] { 475,355},
                new int[] { 450,322},new int[] { 450,279},new int[] { 450,228},
                new int[] { 450,180},new int[] { 320,133},new int[] { 320,115},new int[] { 320,97},};
            info_text=new GUIText[info_text_position.Length];
            for (int i=0;i<info_text_position.Length;i++)
                info_text[i]=updateTextPosition(info_text_position[i][0],info_text_position[i][1],"info_text"+(i+1));
            // The tenth label is the blinking prompt; it stays hidden until Update turns it on
            // after the delay.
            info_text[9].enabled=false;

            info_value=new GUIText[info_value_position.Length];
            for (int i=0;i<info_value_position.Length;i++)
                info_value[i]=updateTextPosition(info_value_position[i][0],info_value_position[i][1],"info_value"+(i+1));

            percentage=updateTextPosition(790,4,"percentage");
            percentage.enabled=false;

            loadPlayerDetails();
            
            GameObject pv=GameObject.Find("PermanentVariable");
            if (pv != null)
                permanentVariable=(PermanentVariable)pv.GetComponent("PermanentVariable");
  
            // Uses permanentVariable.soundOn, so the lookup just above has to come first.
            soundPlayer=new SoundPlayer(audio);
            soundPlayer.setSound(permanentVariable.soundOn);
            soundPlayer.loadSound("RELOAD_SOUND","Sounds/Reload");

            loadData();

            // Marks when setup ended, so Update can ignore touches for the next two seconds.
            pressTimer=Time.realtimeSinceStartup;
        }
    }

    public GUITexture updateUIPosition(int x,int y,int w,int h,string obj)
    {
        // Multiplies before the integer division; for example, x=107 on a 1600-wide screen gives
        // 107*1600/800 = 214.
        int location_x=x*Constants.screenWidth/800;
        int location_y=y*Constants.screenHeight/480;

        int size_w=w*Constants.screenWidth/800;
        int size_h=h*Constants.screenHeight/480;

        GUITexture temp=  (GUITexture)GameObject.Find(obj).GetComponent(typeof(GUITexture));

        temp.pixelInset=new Rect(location_x,location_y,size_w,size_h);
        return temp;
    }

    public GUIText updateTextPosition(int x,int y,string obj)
    {
        int location_x=x*Constants.screenWidth/800;
        int location_y=y*Constants.screenHeight/480;

        GUIText temp=  (GUIText)GameObject.Find(obj).GetComponent(typeof(GUIText));
        
        temp.pixelOffset=new Vector2(location_x,location_y);
        return temp;
    }
    
    public void getLvl(int exp)
    {
        int level=1;
        int subExp=exp;
        int reqExp=50;
        // The body increments the level, then the loop subtracts the threshold and scales it by
        // 1.17, truncated. For example, exp 120 gives 120-50=70 with the next threshold 58, then
        // 70-58=12 with the next threshold 67, so the screen shows level 3 and "12/67".
        for (;subExp>=reqExp;subExp-=reqExp,reqExp=(int)(1.17f*reqExp))
        {
            level++;
            if (level==50)
            {
                // At the level 50 cap the bar is shown as full, reqExp/reqExp.
                subExp=reqExp;
                break;
            }
        }
        info_value[0].text=""+level;
        info_value[1].text=""+subExp+"/"+reqExp;
    }

    public void loadPlayerDetails()
    {
        
        var sr = File.OpenText(Application.persistentDataPath +"/player1.txt"); // take file
        string input = sr.ReadToEnd();
        sr.Close();
        string[] results = input.Split('\n');
       
        // The second line of the file is parsed as total experience; the third and fourth lines
        // are shown as-is.
        int exp=int.Parse(results[1]);
        getLvl(exp);
        info_value[2].text=results[2];
        info_value[3].text=results[3];
    }
    
    public void loadData()
    {
        title.text="Stage "+permanentVariable.clearLevel+" Clear!!";
        info_value[4].text=""+permanentVariable.clearReward+"cr";
        info_value[5].text=""+permanentVariable.clearXPBonus+"xp";
        info_value[6].text=""+permanentVariable.timeBonus+"xp";
        info_value[7].text=""+permanentVariable.survivalReward+"cr";

        // The three unlock strings fill the last three value slots, 8 to 10.
        for (int i=0;i<3;i++)
          info_value[8+i].text=permanentVariable.unlock[i];
    }


    public void loadScreen(int screen)
    {
        loading=true;
        percentage.enabled=true;
        Vector3 temp=background.transform.position;
        // Changes the background's layering while loading.
        temp.z=2;
        background.transform.position=temp;
        loadingOperation=Application.LoadLevelAsync(screen);
    }

    void Update()
    {
        if (!loading)
        {
           // Uses real time, so the delay and blinking do not depend on Time.timeScale.
           if(Time.realtimeSinceStartup-pressTimer>2)
            {
                foreach (Touch t in Input.touches)
                {
                    // Only a new touch with fingerId 0 counts; a touch from any other finger is
                    // ignored.
                    if (t.fingerId<1)
                    if (t.phase == TouchPhase.Began)
                    {
                        loadScreen(1);
                        soundPlayer.play("RELOAD_SOUND",false);
                    }
                }
                // Shows the prompt for the last 0.3 seconds of each second.
                if (Time.realtimeSinceStartup%1 >=0.7f)
                    info_text[9].enabled=true;
                else
                    info_text[9].enabled=false;
            }
        }
        else
        {  
            // Cycles one, two or three dots in thirds of each second until the new scene replaces
            // this one.
            if (Time.realtimeSinceStartup%1 <=0.33f)
                 percentage.text="loading.";
            else if (Time.realtimeSinceStartup%1 <=0.66f)
                 percentage.text="loading..";
            else
                 percentage.text="loading...";
        }
    }
}
