/*
 * Shared main-window state for one signed-in user: registration and password-reset input,
 * branding, profile, call state and the customer-service settings the server pushes. Registration
 * runs in a fixed order: Register builds RegisterAccount from the country code and phone and asks
 * for a code, VerityCode checks that code (or resets the password in forgot mode), and
 * RegisterUserInfo sends the account, name and password. Callbacks from the REST layer (profile,
 * cloud meeting list, call URL) update these properties, and onCallUrlInfo turns a resolved URL
 * into a call, a password prompt or a meeting-manager window. A one-shot timer moves a failed URL
 * lookup back to the initial call state.
 */
namespace FenmeVex.ViewModel
{
  using VellaLix.Module.RestAPI;
  using log4net;
  using VellaLix.Service;
  using FenmeVex;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading;
  using System.Windows;
  using System.Windows.Input;
  using System.Windows.Media.Imaging;
  using System.Windows.Threading;
  using System.Text.RegularExpressions;
  using System.Collections.ObjectModel;
  using System.Timers;
  using WinRTCSDK;

  /// <summary>
  /// 主界面数据模型
  /// </summary>
  class DataManager : ObservableObject
  {
    /// <summary>
    /// Milliseconds the fail-to-get-URL call state is kept before it is reset to the initial state.
    /// </summary>
    private const int FAILURE_CLEAN_INTERVAL = 5000;
    private static ILog log = LogManager.GetLogger(typeof(DataManager).Name);
    /// <summary>
    /// 单例对象
    /// </summary>
    private static DataManager mInstance = null;

    /// <summary>
    /// Field initializers have already loaded the default title, small logo and feedback hint, so
    /// the branch below only overrides them for customized builds.
    /// </summary>
    public DataManager()
    {
      // Fills the country list and selects its first entry before any view binds to
      // SelectedCountryCode.
      InitCountryCodeList();

      // Any customization other than the TorreRa one swaps the feedback hint; only the three named
      // keys also replace the title and small logo, and any other key keeps the defaults.
      if (!AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().TorreRaCustomizedName))
      {
        CustomNemoNumberHint = (String)Application.Current.FindResource("CUSTOM_HINT_FEEDBACK_NUMBER");
        if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().RENREDEXCustomizedName))
        {
          BusinessName = (String)Application.Current.FindResource("CUSTOM_RENREDEX_TITLE");
          ImgBusinessLogoSmall = (BitmapImage)Application.Current.FindResource("imgRENREDEXLogoSmall");
        }
        else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().LorleliaCustomizedName))
        {
          BusinessName = (String)Application.Current.FindResource("CUSTOM_LORLELIA_TITLE");
          ImgBusinessLogoSmall = (BitmapImage)Application.Current.FindResource("imgLorleliaLogoSmall");
        }
        else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().ValsaZaCustomizedName))
        {
          BusinessName = (String)Application.Current.FindResource("CUSTOM_VALSAZA_TITLE");
          ImgBusinessLogoSmall = (BitmapImage)Application.Current.FindResource("imgValsaZaLogoSmall");
        }
      }
    }

    /// <summary>
    /// 获取单例对象
    /// </summary>
    /// <returns></returns>
    public static DataManager GetInstance()
    {
      // Creates the instance lazily on first call and hands out the same one afterwards.
      if (mInstance == null)
      {
        mInstance = new DataManager();
      }

      return mInstance;
    }

    /// <summary>
    /// 注册手机号
    /// </summary>
    private string mRegisterCellphone = String.Empty;

    public string RegisterCellphone
    {
      get { return mRegisterCellphone; }
      set
      {
        // Null is ignored and an equal value raises no notice; the other string properties here
        // follow the same rule.
        if (value != null && !value.Equals(mRegisterCellphone))
        {
          mRegisterCellphone = value;
          RaisePropertyChanged("RegisterCellphone");
        }
      }
    }

    /// <summary>
    /// 忘记登录密码
    /// </summary>
    private string mForgotPassword = String.Empty;
    public string ForgotPassword
    {
      get { return mForgotPassword; }
      set
      {
        if (value != null && !value.Equals(mForgotPassword))
        {
          mForgotPassword = value;
          RaisePropertyChanged("ForgotPassword");
        }
      }
    }

    /// <summary>
    /// 注册账号名
    /// </summary>
    private string mRegisterName = String.Empty;

    public string RegisterName
    {
      get { return mRegisterName; }
      set
      {
        if (value != null && !value.Equals(mRegisterName))
        {
          mRegisterName = value;
          RaisePropertyChanged("RegisterName");
        }
      }
    }

    /// <summary>
    /// 注册账户密码
    /// </summary>
    private string mRegisterPassword = String.Empty;

    public string RegisterPassword
    {
      get { return mRegisterPassword; }
      set
      {
        if (value != null && !value.Equals(mRegisterPassword))
        {
          mRegisterPassword = value;
          RaisePropertyChanged("RegisterPassword");
        }
      }
    }

    /// <summary>
    /// 注册使用的账号
    /// </summary>
    private string mRegisterAccount = String.Empty;

    public string RegisterAccount
    {
      get { return mRegisterAccount; }
      set
      {
        if (value != null && !value.Equals(mRegisterAccount))
        {
          mRegisterAccount = value;
          // The hint is rebuilt whenever the account changes; with account "86-12345" it reads
          // hint1 + "86-12345" + hint2.
          RegisterVerificationCodeHint = (String)Application.Current.FindResource("TextVerifyCodeHint1") +value + (String)Application.Current.FindResource("TextVerifyCodeHint2");
          RaisePropertyChanged("RegisterAccount");
        }
      }
    }

    /// <summary>
    /// 注册账户Email
    /// </summary>
    private string mRegisterEmail = String.Empty;

    public string RegisterEmailInfo
    {
      get { return mRegisterEmail; }
      set
      {
        if (value != null && !value.Equals(mRegisterEmail))
        {
          mRegisterEmail = value;
          RaisePropertyChanged("RegisterEmailInfo");
        }
      }
    }

    /// <summary>
    /// 验证码
    /// </summary>
    private string mRegisterVerificationCode = String.Empty;

    public string RegisterVerificationCode
    {
      get { return mRegisterVerificationCode; }
      set
      {
        if (value != null && !value.Equals(mRegisterVerificationCode))
        {
          mRegisterVerificationCode = value;
          RaisePropertyChanged("RegisterVerificationCode");
        }
      }
    }

    /// <summary>
    /// 验证码提示
    /// </summary>
    private string mRegisterVerificationCodeHint = String.Empty;

    public string RegisterVerificationCodeHint
    {
      get { return mRegisterVerificationCodeHint; }
      set
      {
        if (value != null && !value.Equals(mRegisterVerificationCodeHint))
        {
          mRegisterVerificationCodeHint = value;
          RaisePropertyChanged("RegisterVerificationCodeHint");
        }
      }
    }

    /// <summary>
    /// 重发验证码的时间
    /// </summary>
    private String mResendVerificationCodeTime = "(60s)";
    public String ResendVerificationCodeTime
    {
      get { return mResendVerificationCodeTime; }
      set
      {
        if (value != null && !value.Equals(mResendVerificationCodeTime))
        {
          mResendVerificationCodeTime = value;
          RaisePropertyChanged("ResendVerificationCodeTime");
        }
      }
    }

    /// <summary>
    /// 重发验证码是否可用
    /// </summary>
    private bool mResendVerificationCodeBtnEnable = false;
    public bool ResendVerificationCodeBtnEnable
    {
      get { return mResendVerificationCodeBtnEnable; }
      set
      {
        // Comparing before assigning keeps the button binding from being notified when the
        // countdown sets the same state twice.
        if (!value.Equals(mResendVerificationCodeBtnEnable))
        {
          mResendVerificationCodeBtnEnable = value;
          RaisePropertyChanged("ResendVerificationCodeBtnEnable");
        }
      }
    }

    /// <summary>
    /// 国家代码列表
    /// </summary>
    public bool IsForgotStat;
    private ObservableCollection<CountryCode> mCountryCodeList = new ObservableCollection<CountryCode>();
    public ObservableCollection<CountryCode> CountryCodeList
    {
      get 
      { 
        return mCountryCodeList; 
      }
      set 
      {
        // Null is ignored, so the list and the selection below can be replaced but never cleared.
        if (value != null)
        {
          mCountryCodeList = value;
          RaisePropertyChanged("CountryCodeList");
        }        
      }
    }

    /// <summary>
    /// 当前选中的国家代码
    /// </summary>
    private CountryCode mSelectedCountryCode;
    public CountryCode SelectedCountryCode
    {
      get 
      {
        return mSelectedCountryCode;
      }
      set 
      {
        if (value != null)
        {
          mSelectedCountryCode = value;
          RaisePropertyChanged("SelectedCountryCode");
        }        
      }
    }

    /// <summary>
    /// Each resource line is split on commas, and its first two parts become the CountryCode; the
    /// resource must hold at least one line with at least two parts, because ElementAt(0) picks the
    /// default selection.
    /// </summary>
    private void InitCountryCodeList()
    {
      String[] codesArray = (String[])Application.Current.FindResource("CountryCodes");

      foreach (String codesLine in codesArray)
      {
        String[] codes = codesLine.Split(',');
        CountryCode code = new CountryCode(codes[0], codes[1]);
        CountryCodeList.Add(code);
      }

      this.SelectedCountryCode = CountryCodeList.ElementAt(0);
    }

    //验证码倒记时时器
    private DispatcherTimer mResendVertifyCodeTimer;
    /// <summary>
    /// Seconds left before resend is allowed again; only StartResendTimer resets it and only the
    /// tick handler counts it down.
    /// </summary>
    private int mCountdown = 60;

    //开始倒记时
    public void StartResendTimer()
    {
      // A running countdown is stopped and dropped first, so a second request restarts from 60
      // instead of running two timers against the same counter.
      if(mResendVertifyCodeTimer != null)
      {
        mResendVertifyCodeTimer.Stop();
        mResendVertifyCodeTimer = null;
      }

      //重新发送不可点
      ResendVerificationCodeBtnEnable = false;

      mCountdown = 60;
      ResendVerificationCodeTime = "(60s)";
      mResendVertifyCodeTimer = new DispatcherTimer();
      mResendVertifyCodeTimer.Interval = new TimeSpan(0, 0, 1);
      // DispatcherTimer raises Tick on the UI thread, so the handler can set bound properties
      // directly.
      mResendVertifyCodeTimer.Tick += new EventHandler(ReGetVerificationCodeTimerEvent);
      mResendVertifyCodeTimer.Start();
    }

    //验证码倒记时
    private void ReGetVerificationCodeTimerEvent(object sender, EventArgs e)
    {
      // Shows the value before decrementing: the first tick shows "(60s)" and leaves 59, and the
      // 60th tick shows "(1s)" and leaves 0, which ends the countdown about 60 seconds after the
      // start.
      ResendVerificationCodeTime = "(" + mCountdown-- + "s)";
      if (mCountdown <= 0)
      {
        mResendVertifyCodeTimer.Stop();
        mResendVertifyCodeTimer = null;
        // An empty text hides the countdown once resend is enabled again.
        ResendVerificationCodeTime = "";

        //恢复重新发送
        ResendVerificationCodeBtnEnable = true;
      }
    }

    /// <summary>
    /// 注册
    /// </summary>
    private void RegisterExecute()
    {
      log.Info("===register===: mRegisterCellphone: " + mRegisterCellphone);

      // Accepts only one or more ASCII digits, so an empty or formatted number such as "123-45"
      // sends nothing.
      bool reg = Regex.IsMatch(mRegisterCellphone, "^[0-9]\\d*$");
      if (!reg || mRegisterCellphone.Length <= 0)
      {
        return;
      }

      // With country code "86" and phone "12345" the account becomes "86-12345"; it goes through
      // the property so the verification hint updates, and later steps read this field.
      RegisterAccount = mSelectedCountryCode.Code + "-" + mRegisterCellphone;

      // The same request is sent in both modes, and only the flag differs: true for a new
      // registration, false for a password reset.
      if (IsForgotStat)
      {
        //忘记密码
        NemoServiceFactory.getNemoService().restVerficationCode(mRegisterAccount, false);
      }
      else
      {
        //发送验证码
        NemoServiceFactory.getNemoService().restVerficationCode(mRegisterAccount, true);
      }     
    }

    private Boolean CanRegister() { return true; }
    
    public ICommand Register
    {
      // Each read builds a new command, and its can-execute delegate returns true, so all checks
      // happen inside the execute method.
      get { return new RelayCommand(RegisterExecute, CanRegister); }
    }

    /// <summary>
    /// 验证码
    /// </summary>
    private void VerityCodeExecute()
    {
      log.Info("===VerityCodeExecute===: verficationCode:" + mRegisterVerificationCode);

      if(IsForgotStat)
      {
        // In forgot mode the code must be non-empty and the new password 6 to 16 characters;
        // registration needs only a non-empty code.
        if (mRegisterVerificationCode.Length <= 0 || mForgotPassword.Length < 6 || mForgotPassword.Length > 16)
        {
          return;
        }
      }
      else
      {
        if (mRegisterVerificationCode.Length <= 0)
        {
          return;
        }
      }

      // Forgot mode sends an empty current password with the new one, the account from
      // RegisterExecute and the code; registration only asks the server to verify the code for
      // that account.
      if(IsForgotStat)
      {
        //忘记密码，修改密码
        NemoServiceFactory.getNemoService().restModifyPassword("", mForgotPassword, mRegisterAccount, mRegisterVerificationCode);
      }
      else
      {
        //校验验证码
        NemoServiceFactory.getNemoService().restVerifyVerficationCode(mRegisterAccount, mRegisterVerificationCode);
      }
    }

    private Boolean CanVerityCode() { return true; }

    public ICommand VerityCode
    {
      get { return new RelayCommand(VerityCodeExecute, CanVerityCode); }
    }

    /// <summary>
    /// 注册账户信息
    /// </summary>
    private void RegisterUserInfoExecute()
    {
      log.Info("===RegisterUserInfoExecute===: mRegisterName: " + mRegisterName);

      // True when the name contains any listed punctuation, bracket, backslash, asterisk, tab or
      // line-break character; such a name, an empty name or an empty password sends nothing.
      bool reg = Regex.IsMatch(mRegisterName, "[\\;\\:\\,\\=\\-\\(\\)\\@\\#*\\\\\\r\\n\\t\\]\\[\\}\\{]+");
      if (mRegisterName.Length <= 0 || mRegisterPassword.Length <= 0 || reg)
      {
        return;
      }

      // Relies on mRegisterAccount and mRegisterVerificationCode set in the earlier steps; the
      // email may be empty.
      NemoServiceFactory.getNemoService().restRegisterAccountCode(mRegisterAccount, mRegisterName, mRegisterPassword, mRegisterEmail, mRegisterVerificationCode);
    }

    private Boolean CanRegisterUserInfo() { return true; }

    public ICommand RegisterUserInfo
    {
      get { return new RelayCommand(RegisterUserInfoExecute, CanRegisterUserInfo); }
    }

    /// <summary>
    /// 注册账户Email
    /// </summary>
    private void RegisterEmailExecute()
    {
      log.Info("===RegisterEmailExecute===: account: " + mRegisterEmail);

      if(mRegisterEmail.Length <= 0)
      {
        return;
      }
    }

    private Boolean CanRegisterEmail() { return true; }

    public ICommand RegisterEmail
    {
      get { return new RelayCommand(RegisterEmailExecute, CanRegisterEmail); }
    }

    /// <summary>
    /// 服务器控制参数，包括自定义客服号码、官网等。
    /// </summary>
    private CustomConfigs mCustomConfigs = new CustomConfigs();

    public CustomConfigs CustomConfigs
    {
      get { return mCustomConfigs; }
      set
      {
        // Reference comparison: assigning the same object again does not recopy its values.
        if (value != mCustomConfigs)
        {
          mCustomConfigs = value;

          // These string setters ignore null or empty values, so a config without a phone or site
          // keeps the previous one; the two flags are copied as they are.
          CustomServiceNemo = mCustomConfigs.customerServiceNemo;
          CustomerServicePhone = mCustomConfigs.customerServicePhone;
          OfficialSite = mCustomConfigs.officialSite;
          EnableNemoLive = mCustomConfigs.enableLive;
          EnableShareCenter = mCustomConfigs.enableShareCenter;
        }
      }
    }
    private string mCustomServiceNemo = String.Empty;
    public string CustomServiceNemo
    {
      get { return mCustomServiceNemo; }
      set
      {
        if (value != String.Empty && value != null)
        {
          mCustomServiceNemo = value;
          RaisePropertyChanged("CustomServiceNemo");
        }
      }
    }
    private string mOfficialSite = String.Empty;
    public string OfficialSite
    {
      get { return mOfficialSite; }
      set
      {
        if (value != String.Empty && value != null)
        {
          mOfficialSite = value;
          RaisePropertyChanged("OfficialSite");
        }
      }
    }
    private string mCustomerServicePhone = String.Empty;
    public string CustomerServicePhone
    {
      get { return mCustomerServicePhone; }
      set
      {
        if (value != String.Empty && value != null)
        {
          mCustomerServicePhone = value;
          RaisePropertyChanged("CustomerServicePhone");
        }
      }
    }
    private bool mEnableNemoLive = true;
    public bool EnableNemoLive
    {
      get { return mEnableNemoLive; }
      set
      {
        // Raises a notice on every assignment, even when the value is unchanged.
        mEnableNemoLive = value;
        RaisePropertyChanged("EnableNemoLive");
      }
    }
    private bool mEnableShareCenter = true;
    public bool EnableShareCenter
    {
      get { return mEnableShareCenter; }
      set
      {
        mEnableShareCenter = value;
        RaisePropertyChanged("EnableShareCenter");
      }
    }

    /// <summary>
    /// 用户显示名
    /// </summary>
    private String mUserDisplayName = String.Empty;

    public String UserDisplayName
    {
      get { return mUserDisplayName; }
      set
      {
        if (value != null && !value.Equals(mUserDisplayName))
        {
          mUserDisplayName = value;
          RaisePropertyChanged("UserDisplayName");
        }
      }
    }

    // everything use cellphone as the login user name now.
    private string mCellPhoneNumber = string.Empty;

    /// <summary>
    /// The number bind on the account
    /// </summary>
    private String mUserNumber = String.Empty;

    public String UserNumber
    {
      get { return this.mUserNumber; }
      set
      {
        if (value != null && !value.Equals(this.mUserNumber))
        {
          this.mUserNumber = value;
          RaisePropertyChanged("UserNumber");
        }
      }
    }


    public void onUserProfileChanged(UserProfile userProfile)
    {
      if (userProfile != null)
      {
        this.UserDisplayName = userProfile.displayName;

        // The full value is kept for logout, while the shown number drops everything up to the
        // first '-': "86-12345" displays as "12345", and a value without '-' is shown whole.
        string profileCellPhoe = userProfile.cellPhone;
        mCellPhoneNumber = userProfile.cellPhone;
        int pos = profileCellPhoe.IndexOf('-');
        if (-1 != pos)
        {
          profileCellPhoe = profileCellPhoe.Substring(pos + 1);
        }
        this.UserNumber = profileCellPhoe;
        // The lookup may return an image at once and may also call back when a download finishes;
        // a null image leaves the current portrait, because RoundImage ignores null.
        BitmapImage image = PortraitMgr.getInstance().getPortait(userProfile.profilePicture,
         this.onUserIamgeDownloadCompleted);
        setUserPortrait(image);
      }
    }

    public void logout()
    {
      // Logout is sent with the full profile cellphone, so it needs a profile to have arrived
      // first; either way the local state is reset.
      if (!mCellPhoneNumber.Equals(string.Empty))
      {
        log.Info("logout for " + mCellPhoneNumber);
        NemoServiceFactory.getNemoService().restLogout(mCellPhoneNumber);
      }
      else
      {
        log.Warn("logout error due to empty user name");
      }

      reset();
    }
    
    private void onUserIamgeDownloadCompleted(String url, string localFileName)
    {
      // The download callback is marshaled with a blocking Invoke onto the UI dispatcher, because
      // the portrait is bound and is created and assigned there.
      AppUIState.getIntance().AppDispatcher.Invoke(() =>
      {
        BitmapImage image = decodeImage(localFileName);
        setUserPortrait(image);
      });
    }

    private BitmapImage decodeImage(String fileName)
    {
      BitmapImage image = null;

      try
      {
        image = new BitmapImage();
        image.BeginInit();
        // The file name must be an absolute path; a failure to load it falls back to the default
        // contact image, so the caller gets an image when the resource exists.
        image.UriSource = new Uri(fileName, UriKind.Absolute);
        image.EndInit();
      }
      catch (Exception e)
      {
        log.Warn("fail to decode image after download " + fileName, e);
        image = (BitmapImage)Application.Current.FindResource("imageDefaulContact");
      }

      return image;
    }

    private void setUserPortrait(BitmapImage image)
    {
      try
      {
        // Guards against exceptions thrown by the setter or by its change listeners, so a bad
        // image only logs a warning.
        this.RoundImage = image;
      }
      catch (Exception e)
      {
        log.Warn("bad portrait image " + e.ToString());
      }
    }

    /// <summary>
    /// 用户的默认空白图片
    /// </summary>
    private BitmapImage mRoundImage = (BitmapImage)Application.Current.FindResource("imageDefaulContact");
    public BitmapImage RoundImage
    {
      get { return this.mRoundImage; }
      set
      {
        // Null is ignored, so a failed lookup keeps the default or the previous portrait.
        if (value != null)
        {          
          this.mRoundImage = value;
          RaisePropertyChanged("RoundImage");
        }
      }
    }

    /// <summary>
    /// 顶端公司logo
    /// </summary>
    private BitmapImage mBusinessLogoSmall = (BitmapImage)Application.Current.FindResource("imgTitleLogo");
    public BitmapImage ImgBusinessLogoSmall
    {
      get
      {
        return mBusinessLogoSmall;
      }
      set
      {
        if (value != null)
        {
          mBusinessLogoSmall = value;
          RaisePropertyChanged("ImgBusinessLogoSmall");
        }
      }
    }

    /// <summary>
    /// 顶端公司文案
    /// </summary>
    private String mBusinessName = (String)Application.Current.FindResource("UserWindowTitle");
    public String BusinessName
    {
      get
      {
        return this.mBusinessName;
      }
      set
      {
        if (value != null)
        {
          this.mBusinessName = value;
          RaisePropertyChanged("BusinessName");
        }
      }
    }

    //比对前后窗口数据, 判定是否显示红点
    public bool IsLayoutIsGalleryMode = false;
    public UILayoutContentRecvMode ContentRecvLayoutMode = UILayoutContentRecvMode.ModeUnknow;
    public bool SharingLocalContent = false;
    public bool IsChairman = false;

    public bool InCallVideoMute = false;
    public bool InCallMicMute = false;
    public bool NoCameraAvailable = false;

    /// <summary>
    /// 呼叫号码，仅用于呼叫APP
    /// </summary>
    public String callNumber = String.Empty;

    private String mCurrentPassword = String.Empty;
    public String CurrentPassword
    {
      set
      {
        this.mCurrentPassword = value;
        RaisePropertyChanged("CurrentPassword");
      }
      get
      {
        return this.mCurrentPassword;
      }
    }
    private String mNewPassword = String.Empty;
    public String NewPassword
    {
      set
      {
        this.mNewPassword = value;
        RaisePropertyChanged("NewPassword");
      }
      get
      {
        return this.mNewPassword;
      }
    }

    private String mNewPasswordEnsure = String.Empty;
    public String NewPasswordEnsure
    {
      set
      {
        this.mNewPasswordEnsure = value;
        RaisePropertyChanged("NewPasswordEnsure");
      }
      get
      {
        return this.mNewPasswordEnsure;
      }
    }

    //是否有新会议
    private bool mHaveNewConf = false;
    public bool HaveNewConf
    {
      set
      {
        this.mHaveNewConf = value;
        // The shared badge stays while either flag is set.
        HaveNewSchedule = value || mHaveNewLive;
        RaisePropertyChanged("HaveNewConf");
      }
      get
      {
        return this.mHaveNewConf;
      }
    }

    //是否有新推流
    private bool mHaveNewLive = false;
    public bool HaveNewLive
    {
      set
      {
        this.mHaveNewLive = value;
        // Mirrors HaveNewConf: clearing one flag keeps the shared badge while the other is still
        // set.
        HaveNewSchedule = value || mHaveNewConf;
        RaisePropertyChanged("HaveNewLive");
      }
      get
      {
        return this.mHaveNewLive;
      }
    }

    //是否会议或推流通知已处理
    private bool mHaveNewSchedule= false;
    public bool HaveNewSchedule
    {
      set
      {
        this.mHaveNewSchedule = value;
        RaisePropertyChanged("HaveNewSchedule");
      }
      get
      {
        return this.mHaveNewSchedule;
      }
    }

    private String mCloudMeetingCallPassword = String.Empty;
    public String CloudMeetingCallPassword
    {
      get { return mCloudMeetingCallPassword; }
      set
      {
        if (value != null && !value.Equals(mCloudMeetingCallPassword))
        {
          mCloudMeetingCallPassword = value;
          RaisePropertyChanged("CloudMeetingCallPassword");
        }
      }
    }

    //创建会议第三方呼叫时的密码
    private String mCloudMeetingHostPassword = String.Empty;
    public String CloudMeetingHostPassword
    {
      get { return mCloudMeetingHostPassword; }
      set
      {
        if (value != null && !value.Equals(mCloudMeetingHostPassword))
        {
          mCloudMeetingHostPassword = value;
          RaisePropertyChanged("CloudMeetingHostPassword");
        }
      }
    }

    private String mFeedback = String.Empty;
    public String Feedback
    {
      get { return mFeedback; }
      set
      {
        if (value != null && !value.Equals(mFeedback))
        {
          mFeedback = value;
          RaisePropertyChanged("Feedback");
        }
      }
    }

    private String mCustomNemoNumberHint = (String)Application.Current.FindResource("feedbackNemoNumber");
    public String CustomNemoNumberHint
    {
      get { return mCustomNemoNumberHint; }
      set
      {
        if (value != null && !value.Equals(mCustomNemoNumberHint))
        {
          mCustomNemoNumberHint = value;
          RaisePropertyChanged("CustomNemoNumberHint");
        }
      }
    }

    public void UploadLog()
    {
      // Empty feedback uploads nothing. A 1500-character text is cut to its first 1024 characters,
      // then every '#' is removed, so the sent comment can be shorter than 1024.
      if (Feedback.Length > 0)
      {
        string comment = Feedback;
        if (Feedback.Length > 1024)
        {
          comment = Feedback.Substring(0, 1024);
        }
        comment = comment.Replace("#", "");
        log.Info("send feedback with comment " + comment);

        NemoServiceFactory.getNemoService().restUploadLog(comment);
      }
    }

    private UserCallState mCallState = UserCallState.CallStateInit;
    public UserCallState CallState
    {
      get 
      { 
        return mCallState; 
      }
      set
      {
        // Side effects run only on a real change, so setting the fail state twice starts a single
        // timer.
        if (value != mCallState)
        {
          mCallState = value;
          RaisePropertyChanged("CallState");

          // Entering the fail state starts the reset timer, and moving to any other state stops
          // it, so a later state is not overwritten by a stale reset.
          if (mCallState == UserCallState.CAllStateFailToGetUrl)
          {
            startFailureStartTimer();
          }
          else
          {
            stopFailureStartTimer();
          }
        }
      }
    }
    private System.Timers.Timer failureCleanTimer;
    
    private void startFailureStartTimer()
    {
      // Creates a timer only when none exists; the setter stops and clears the field whenever it
      // leaves the fail state, so each new failure gets a new timer.
      if (failureCleanTimer == null)
      {
        failureCleanTimer = new System.Timers.Timer();
        failureCleanTimer.Elapsed += new ElapsedEventHandler(OnTimedFailureCleanEvent);
        failureCleanTimer.Interval = FAILURE_CLEAN_INTERVAL;
        // One shot: Elapsed fires once, about 5 seconds after the start.
        failureCleanTimer.AutoReset = false;
        failureCleanTimer.Enabled = true;
        failureCleanTimer.Start();
      }
    }

    /// <summary>
    /// Runs on a thread-pool thread, not the dispatcher, so CallState is set on the dispatcher,
    /// and only when no other state has stopped this timer in the meantime.
    /// </summary>
    private void OnTimedFailureCleanEvent(Object source, ElapsedEventArgs e)
    {
      // do not clean in hurry.
      // now only show the message for a while.
      AppUIState.getIntance().AppDispatcher.BeginInvoke((Action)(() =>
      {
        // A timer that was stopped and cleared no longer equals the field, so its queued callback
        // does nothing.
        if (source == failureCleanTimer)
        {
          CallState = UserCallState.CallStateInit;
        }
      }));
    }

    private void stopFailureStartTimer()
    {
      if (failureCleanTimer != null)
      {
        failureCleanTimer.Stop();
        // Close releases the timer, and clearing the field makes the check in the callback fail
        // for anything already queued.
        failureCleanTimer.Close();
        failureCleanTimer = null;
      }
    }


    private bool mServerConnected = true;
    public bool ServerConnected
    {
      get { return this.mServerConnected; }
      set
      {
        if (value != mServerConnected)
        {

          this.mServerConnected = value;

          log.Info("ServerConnected " + this.ServerConnected);
          RaisePropertyChanged("ServerConnected");
        }
      }
    }

    /// <summary>
    /// 会议室号码
    /// </summary>
    private string mMyCloudMeetingNumber = String.Empty;

    /// <summary>
    /// 会议室密码
    /// </summary>
    private string mMyCloudMeetingPassword = String.Empty;

    public void onCloudMeetingListChanged(List<CloudMeetingRoom> rooms, RestAPIResults err)
    {
      if (rooms == null)
      {
        log.Error("onCloudMeetingListChanged rooms is nul, error: " + err);
        return;
      }

      // Only the first room is used; an empty list leaves the stored number and password as they
      // were.
      foreach (CloudMeetingRoom cmRoom in rooms)  // 当前我的云会议室最大支持1个会议室
      {
        mMyCloudMeetingNumber = cmRoom.meetingNumber;

        mMyCloudMeetingPassword = cmRoom.password;
        break;
      }
    }

    public void onCallUrlInfo(CallUrlInfoResponse info, UIDialType dialType, RestAPIResults err)
    {
      // A missing response sets the fail state, which starts the 5-second reset; in live mode the
      // main control window is also reopened.
      if (info == null)
      {
        log.Error("onCallUrlInfo info is null, err: " + err);
        CallState = UserCallState.CAllStateFailToGetUrl;

        if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.GalvelioLive)
        {
          AppUIState.getIntance().OpenMainControlWindow();
        }

        return;
      }

      // A null or "UNKNOWN" type goes to the else branch at the end and sets the fail state.
      if (info.numberType != null && !"UNKNOWN".Equals(info.numberType))
      {
        // The dial number is the URL text before the first '@': "1234@host" gives "1234", and the
        // type branches below may replace it.
        int idxFirstAt = info.callUrl.IndexOf('@');
        String callNumber = info.callUrl.Substring(0, idxFirstAt);
        EDeviceType deviceType = EDeviceType.EDTNemo;

        // The number type picks the device type; a type not listed here keeps the default device
        // type and the number taken from the URL.
        if ("CONFERENCE".Equals(info.numberType))
        {
          deviceType = EDeviceType.EDTCloudMeetingRoom;
        }
        else if ("H323".Equals(info.numberType))
        {
          deviceType = EDeviceType.EDTH323;
        }
        else if ("APP".Equals(info.numberType))
        {
          deviceType = EDeviceType.EDTAPP;
          // APP callees use the number stored in callNumber instead of the one from the URL.
          callNumber = DataManager.GetInstance().callNumber;
        }
        else if ("NEMO".Equals(info.numberType)
          || "TVBOX".Equals(info.numberType))
        {
          // NEMO and TVBOX use the number field of the response, and without it the lookup counts
          // as failed.
          callNumber = info.number;
          if (callNumber == null)
          {
            CallState = UserCallState.CAllStateFailToGetUrl;
            log.Warn("onCallUrlInfo no number found with nemo");
            return;
          }
        }

        // Meeting-manager dialing only hands the number to that window and places no call.
        if (dialType == UIDialType.MeetingMgr)
        {
          AppUIState.getIntance().SetMeetingRoomNumber(callNumber);
          AppUIState.getIntance().OpenMeetingMgrWindow(false);
          return;
        }

        // The selected device is set before any call or password prompt, which reads it as
        // AppUIState.SelectedDevice.
        AppUIState.getIntance().SelectedDevice = new DeviceInfo(String.Format("{0}", info.deviceId), info.displayName, callNumber, info.avatar, deviceType, "", info.enablePwd);

        CallModeManaged callMode;
        // Only the AudioVideo dial type keeps audio; every other dial type calls in video-only
        // mode.
        if (dialType == UIDialType.AudioVideo)
        {
          callMode = CallModeManaged.CallModeAudioVideo;
        }
        else
        {
          callMode = CallModeManaged.CallModeVideoOnly;
        }
        string liveId = string.Empty;

     
        // A live id is passed only when a live session is being started, and is empty otherwise.
        if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.GalvelioLive && 
          AppUIState.getIntance().LiveAction.Equals("start"))
        {
          liveId = AppUIState.getIntance().NemoLiveId;
        }

        // Tried in order: no password needed; the user's own cloud room with a stored password;
        // scheduled-meeting control, which forces audio and video and no live id; an anonymous
        // call whose stored full string contains the stored code; otherwise the user is asked for
        // the password for this URL.
        if(!info.enablePwd)
        {
          // 第三方呼叫没有密码
          NemoServiceFactory.getNemoService().makeCall(info.callUrl, callMode, "", liveId, "", "");          
        }
        else
        {
          // 创建规则的会议，在控制界面，呼叫的会议是自己创建的会议，不用校验密码
          if (mMyCloudMeetingNumber.Equals(callNumber) && mMyCloudMeetingPassword.Length > 0)
          {        
            // Matches the room number stored by onCloudMeetingListChanged; reset clears that
            // number, so after logout this branch does not match until a new list arrives.
            NemoServiceFactory.getNemoService().makeCall(info.callUrl, callMode, "", liveId, "", "");
          }
          else if (AppUIState.getIntance().IsScheduledMeeetingControl == true)
          {
            //预约会议自动开会，预约会议退回到创会者，未签到之前一直在控制界面
            NemoServiceFactory.getNemoService().makeCall(info.callUrl, CallModeManaged.CallModeAudioVideo, "", "", "", "");
          }
          else if(AppUIState.getIntance().mAnonymousCall &&
            AppUIState.getIntance().mAnonFulllStr.Length > 0 &&
            AppUIState.getIntance().mAnonFulllStr.IndexOf(AppUIState.getIntance().mAnonCodeStr) != -1)
          {
            //匿名呼叫重新链接创建规则的会议，不用校验密码
            NemoServiceFactory.getNemoService().makeCall(info.callUrl, CallModeManaged.CallModeAudioVideo, "", "", "", "");
          }
          else
          {   
            //其他会议需要用户输入密码
            AppUIState.getIntance().onValidatePassword(AppUIState.getIntance().SelectedDevice, info.callUrl);
          }
        }
      }
      else
      {
        // Logs the rejected type and sets the fail state, which starts the 5-second reset.
        log.Error("onCallUrlInfo numberType: " + info.numberType + " is error");
        CallState = UserCallState.CAllStateFailToGetUrl;
      }
    }

    /// <summary>
    /// 重置呼叫状态和服务器连接状态
    /// </summary>
    private void reset()
    {
      // Going through the property also stops a pending failure-reset timer.
      CallState = UserCallState.CallStateInit;

      ServerConnected = true;

      // Only the room number is cleared; the room password stays until the next meeting list
      // replaces it.
      this.mMyCloudMeetingNumber = string.Empty;
    }

  }
}
