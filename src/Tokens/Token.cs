using DG.Tweening;
using TMPro;
using UnityEngine;
using System;
using System.Collections;
using LitJson;
using BRIREVAN.Events;
using BRIREVAN.Boards;
using BRIREVAN.Colors;
using BRIREVAN.Extensions;
using BRIREVAN.Sprites;

namespace BRIREVAN.Tokens {
  /// <summary>
  /// Base for every board piece. Property setters route through virtual Get/Set pairs so subclasses
  /// can change how a value is stored or shown, and each setter also updates the visuals tied to
  /// it.
  /// </summary>
  public abstract class Token : BRIREVAN.Events.EventHandler, IJsonSerializable, IResetable, IStoppable {
    // Properties
    public TokenState State { get; set; }
    public TokenAnimations animations = new TokenAnimations();
    public SpriteManager SpriteManager {
      get {
        return SpriteManager.Instance;
      }
    }
    /// <summary>
    /// Cached on first read. A token with no IColorable stays null, and then the lookup runs again
    /// on every access.
    /// </summary>
    protected IColorable colorable; 
    public IColorable Colorable {
      get {
        if (colorable == null) {
          colorable = GetComponent<IColorable>();
        }
        return colorable;
      }
    }
    // the token Color is determined by the Flavor and "flavorColors" prefab; people use Color to set the "Color"; we store that in color
    protected Color color;
    public TokenFlavorColors flavorColors;
    public TokenNumberColors numberColors;
    public TokenNumberTextColors numberTextColors;
    /// <summary>
    /// Reads are derived from Flavor and flavorColors, so a value assigned here only lasts until
    /// the next read recomputes it.
    /// </summary>
    public Color Color {
      get {
        return GetColor();
      }
      set {
        SetColor(value);
      }
    }
    public TokenSerializer Serializer {
      get {
        return GetSerializer();
      }
      set {
        SetSerializer(value);
      }
    }
    [SerializeField] protected TokenKind kind;
    public TokenKind Kind {
      get {
        return GetKind();
      }
      set {
        SetKind(value);
      }
    }
    [SerializeField] protected int number;
    public int Number {
      get {
        return GetNumber();
      }
      set {
        SetNumber(value);
      }
    }
    [SerializeField] protected TokenFlavor flavor;
    public TokenFlavor Flavor {
      get {
        return GetFlavor();
      }
      set {
        SetFlavor(value);
      }
    }
    [SerializeField] protected int power;
    public int Power {
      get {
        return GetPower();
      }
      set {
        SetPower(value);
      }
    }
    [SerializeField] protected TokenCharge charge;
    public TokenCharge Charge {
      get {
        return GetCharge();
      }
      set {
        SetCharge(value);
      }
    }
    protected bool selectable;
    public bool Selectable {
      get {
        return GetSelectable();
      }
      set {
        SetSelectable(value);
      }
    }
    protected bool moveable;
    public bool Moveable {
      get {
        return GetMoveable();
      }
      set {
        SetMoveable(value);
      }
    }
    [SerializeField] protected string owner;
    public string Owner {
      get {
        return GetOwner();
      }
      set {
        SetOwner(value);
      }
    }
    public SpriteRenderer sprite;
    public SpriteRenderer spriteShadow;
    [SerializeField] protected bool showShadow;
    public TextMeshPro textGlyph;
    public TextMeshPro textGlyphOverlay;
    public TextMeshPro textNumber;
    public TextMeshPro textCoordinates; // design-time, debug
    [SerializeField] protected bool showNumber;
    public bool ShowShadow {
      get {
        return GetShowShadow();
      }
      set {
        SetShowShadow(value);
      }
    }
    public bool ShowNumber {
      get {
        return GetShowNumber();
      }
      set {
        SetShowNumber(value);
      }
    }
    public SpriteRenderer textCharge;
    public bool CanTouch {
      get {
        return GetCanTouch();
      }
    }
    protected Vector3 location;
    public Vector3 Location {
      get {
        return GetLocation();
      }
      set {
        SetLocation(value);
      }
    }
    [NonSerialized] public Vector3 designScale;
    public GameObject GameObject {
      get {
        return gameObject;
      }
    }

    // Methods called by Unity routines: Awake, Start, Update, FixedUpdate, LateUpdate, 
    private void Awake() {
      color = Color.white;
      // Setting Location here both stores the prefab position as the home that Restore returns to
      // and refreshes the debug coordinate text.
      State = TokenState.New;
      // remember the scale from the prefab, we want all cases to match this scale when reset
      designScale = transform.localScale;

      // remember the location of the token (for when we do restore), this is the default for this token
      Location = transform.localPosition;
      // let the real class compute Location if necessary, tokens are added to boards for example
      Reset();
    }

    /// <summary>
    /// Awake leaves the state as New, and it only becomes Ready once Unity calls Start.
    /// </summary>
    protected virtual void Start() {
      State = TokenState.Ready;
    }

    // Init events

    TokenTouchUpEvent tokenTouchUpEvent = new TokenTouchUpEvent();
    TokenSetOwnerEvent tokenSetOwnerEvent = new TokenSetOwnerEvent();
    public override void SubscribeEvents() {

    }

    public override void UnsubscribeEvents() {

    }

    // Token Kind, Flavor, Number affect how it looks, how you interact with it, and how it plays out in the game
    public virtual void UpdatePresentation(bool forceUpdate) {
      // Only the colour is pushed here. The forceUpdate argument is logged and otherwise not used
      // by the base class.
      Log.Verbose($"Token.UpdatePresentation(forceUpdate: {forceUpdate}) Colorable = {Colorable}");
      if (Colorable != null) {
        Log.Verbose($"Token.UpdatePresentation(forceUpdate: {forceUpdate}) setting Colorable.Color {Color}");
        Colorable.Color = Color;
      }
    }

    protected virtual string SpriteName(TokenKind tokenKind) {
      return $"Tokens{tokenKind.ToString()}";
    }

    /// <summary>
    /// Pi and Omega flavors have no sprite of their own. They reuse a basic shape, so PiLemon loads
    /// "TokensSquare".
    /// </summary>
    protected virtual string SpriteName(TokenFlavor tokenFlavor) {
      TokenFlavor flavor = tokenFlavor;
      switch (tokenFlavor) {
      case TokenFlavor.PiCherry:
      case TokenFlavor.OmegaWhite:
      case TokenFlavor.OmegaBlack: {
          flavor = TokenFlavor.Circle;
          break;
        }
      case TokenFlavor.PiLemon: {
          flavor = TokenFlavor.Square;
          break;
        }
      case TokenFlavor.PiBlueberry: {
          flavor = TokenFlavor.Triangle;
          break;
        }
      }
      return $"Tokens{flavor.ToString()}";
    }

    protected virtual string SpriteName(string baseName) {
      return $"Text{baseName}";
    }

    protected virtual string SpriteName(int number) {
      return $"Text{number.ToString()}";
    }
    // Solitaire token methods ----------------------------------------------------------

    public virtual void Apply() {
      // Each value is written back through its property so that the setter side effects (sprites,
      // text, visibility) run for values set in the inspector. ShowNumber comes after Number, so
      // the number's visibility ends up following showNumber alone.
      Kind = kind;
      Flavor = flavor;
      Number = number;
      Charge = charge;
      Power = power;
      Owner = owner;
      ShowNumber = showNumber;
      ShowShadow = showShadow;
      UpdatePresentation(true);
    }

    /// <summary>
    /// Runs until something else changes State away from Dragging. A mouse release only raises the
    /// touch-up event and does not end the loop by itself.
    /// </summary>
    public IEnumerator Drag(Plane plane) {
      Log.Debug($"Token.Drag() State={State}");
      State = TokenState.Dragging;
      while (State == TokenState.Dragging) {
        if (Input.GetMouseButtonUp(0)) {
          tokenTouchUpEvent.Token = this;
          tokenTouchUpEvent.PointerLocation = Input.mousePosition;
          Events.Raise(tokenTouchUpEvent);
        }

        // translate pointer into world position
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        float distance;
        // When the ray is parallel to the plane, the distance is 0 and the token snaps to the ray
        // origin.
        plane.Raycast(ray, out distance);
        transform.position = ray.GetPoint(distance);
        yield return null;
      }
    }
    // called when the dragging source agent grabs the given token, remembers the token in flight (state = Dragging), moves with the user yet
    // the token is still a child of its old parent
    //    plane and plane point allow us to cast a ray to move the dragged token with the pointer

    public virtual void Pickup(Vector3 pointerLocation, bool drag = true, MapPlane mapPlane = MapPlane.XY) {
      Log.Debug($"Token.Pickup(pointerLocation: {pointerLocation}, drag: {drag}, mapPlane: {mapPlane}) Location={Location}, token.State={State}");

      // Any running move and punch pulse are stopped first, so the drag starts from the token's
      // current position and design scale.
      StopMove();
      PulseKill();
      Raise();
      if (drag) {
        // The drag plane sits 0.2 units toward the viewer, in front of the token's own plane.
        float planeOffset = 0.2f;
        Vector3 planeNormal;
        if (mapPlane == MapPlane.XY) {
          planeNormal = -transform.forward;
        }
        else {
          planeNormal = transform.up;
        }
        Plane plane = new Plane(planeNormal, transform.position + planeNormal * planeOffset);
        StartCoroutine(Drag(plane));
      }
    }

    public virtual void Release() {
      Log.Debug($"Token.Release() State={State}");

      Lower();
      // Restore only animates while the state is still Dragging, which is why Lower runs before it
      // and the state is left as it was.
      Restore();
    }

    public virtual void Raise() {
      Log.Debug($"Token.Raise()");
      AssignSortingOrder(true);
    }

    public virtual void Lower() {
      Log.Debug($"Token.Lower()");
      AssignSortingOrder(false);
    }

    public virtual void AssignSortingOrder(bool raise = false) {
      Log.Verbose($"Token.AssignSortingOrder(raise: {raise})");

      int raiseOrder = 0;
      if (raise) {
        // in drag state, raise the piece above regular overlap
        raiseOrder = 1000;
      }

      // We are placing tokens ON TOP of our parent Board, and our squares. 

      if (spriteShadow != null) {
        spriteShadow.sortingOrder = 100 + raiseOrder;
        // The shadow is visible only while the token is raised.
        spriteShadow.gameObject.SetActive(raise);
      }

      // sprite is the main graphic for the token
      if (sprite != null) {
        sprite.sortingOrder = 400 + raiseOrder;
      }
      if (textGlyph != null) {
        textGlyph.sortingOrder = 400 + raiseOrder;
      }
      if (textGlyphOverlay != null) {
        textGlyphOverlay.sortingOrder = 410 + raiseOrder;
      }
      if (textNumber != null) {
        textNumber.sortingOrder = 500 + raiseOrder;
      }
      if (textCharge != null) {
        textCharge.sortingOrder = 500 + raiseOrder;
      }
    }
    // for objects in flight and/or on hold, send it back home 
    public void Restore() {
      Log.Debug($"Token.Restore() State={State}");
      if (State == TokenState.Dragging) {
        Log.Debug($"Token.Restore() in dragging State, moving back to Location = {Location}");
        // Location still holds the home position during a drag, because Drag changes the transform
        // but never Location.
        Move(Location, animations.restoreDuration, animations.restoreEaseType);
      }
    }
    public virtual void Reset() {
      Log.Verbose($"Token.Reset() localScale={transform.localScale}");

      // This raises a set-owner event even during Awake.
      Owner = null;

      // reset to the design scale, no matter that the agent may have scaled us
      transform.localScale = designScale;
      // This uses the design scale captured in Awake. The sprite is expected to exist here, while
      // the text parts are optional.
      gameObject.layer = LayerMask.NameToLayer("Tokens");

      sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1.0f);
      if (textNumber != null) {
        textNumber.color = new Color(textNumber.color.r, textNumber.color.g, textNumber.color.b, 1.0f);
      }
      if (textCharge != null) {
        textCharge.color = new Color(textCharge.color.r, textCharge.color.g, textCharge.color.b, 1.0f);
      }
      AssignSortingOrder();
    }
    public virtual void Move(Vector3 to) {
      Move(to, animations.moveDuration, animations.moveEaseType);
    }
    public virtual void Move(Vector3 to, float duration) {
      Move(to, duration, animations.moveEaseType);
    }

    public virtual void Move(Vector3 to, float duration, AutoMotion.EaseType ease) {
      // if we are already moving, stop and resetup to new destination
      StopMove();
      // Location is updated to the destination before the animation runs, so a Restore in the
      // middle of a move returns the token to the new target, not the old one.
      Location = new Vector3(to.x, to.y, to.z);
      // The enumerator is kept so that StopMove can stop exactly this move.
      ThisMove = DoMove(to, duration, ease);
      StartCoroutine(ThisMove);
    }
    /// <summary>
    /// The glyph and number fades run on their own. Only the sprite fade is returned, so a caller
    /// that yields waits on the sprite alone. The charge sprite is not faded.
    /// </summary>
    public virtual IEnumerator FadeTo(float target, float duration, AutoMotion.EaseType easeType) {
      if (textGlyph != null) {
        StartCoroutine(textGlyph.FadeTo(target, duration, easeType));
      }
      if (textGlyphOverlay != null) {
        StartCoroutine(textGlyphOverlay.FadeTo(target, duration, easeType));
      }
      if (textNumber != null) {
        StartCoroutine(textNumber.FadeTo(target, duration, easeType));
      }
      return sprite.FadeTo(target, duration, easeType);
    }
    public virtual IEnumerator FadeTo(float target, float duration) {
      return FadeTo(target, duration, default(AutoMotion.EaseType));
    }

    /// <summary>
    /// Fades the token out over the move duration. The state reads Disappear until the fade is
    /// done, which the board polls before it clears the token.
    /// </summary>
    public virtual IEnumerator Disappear() {
      Log.Debug($"Token.Disappear() State={State}");
      State = TokenState.Disappear;
      yield return StartCoroutine(FadeTo(0f, animations.moveDuration, animations.moveEaseType));
      State = TokenState.Ready;
    }

    /// <summary>
    /// Adds by to the scale over duration. Each frame adds only its share of by, so several
    /// ScaleBy runs on one token add up (a grow and a shrink by the same amount cancel out).
    /// </summary>
    public virtual IEnumerator ScaleBy(Vector3 by, float duration, AutoMotion.EaseType ease) {
      var easer = AutoMotion.Ease.FromType(ease);
      float elapsed = 0.0f;
      float done = 0.0f;
      while (elapsed < duration) {
        elapsed = Mathf.MoveTowards(elapsed, duration, Time.deltaTime);
        float now = easer(elapsed / duration);
        transform.localScale += by * (now - done);
        done = now;
        yield return null;
      }
      // the last share lands exactly on by, also for a duration of 0 or less
      transform.localScale += by * (1.0f - done);
    }

    // IJsonSerializable methods
    public JsonWriter Writer (JsonWriter writer) {
      return Serializer.Writer(writer);
    }

    public virtual string Serialize(bool prettyPrint=true) {
      return Serializer.Serialize(prettyPrint);
    }
    /// <summary>
    /// A parse failure leaves the token unchanged. The current properties are replaced only when
    /// parsing succeeds.
    /// </summary>
    public virtual bool Deserialize(string json) {
      TokenSerializer tokenSerializer = new TokenSerializer();
      bool deserializeOk = tokenSerializer.Deserialize(json);
      if (deserializeOk) {
        SetSerializer(tokenSerializer);
      }
      return deserializeOk;
    }
    // For long moves, we need to restore when user grabs the token (drags)
    protected virtual IEnumerator DoMove(Vector3 to, float duration, AutoMotion.EaseType ease) {
      // This gives a one-frame delay when hurry mode is already on at the start.
      if (Board.Instance && Board.Instance.hurryTokens) {
        Log.Warning($"Token.DoMove called with hurry tokens true, waiting one frame... token = {this}");
        yield return 0;
      }
      State = TokenState.Moving;
      float elapsed = 0.0f;
      Vector3 start = transform.localPosition;
      Vector3 range = to - start;
      while (elapsed < duration) {
        if (Board.Instance && Board.Instance.hurryTokens) {
          // stop the tween and jump to the destination
          break;
        }
        // MoveTowards clamps elapsed so it never goes past duration, which makes the last eased
        // fraction exactly 1. A duration of 0 or less skips the loop and jumps straight to the
        // destination.
        elapsed = Mathf.MoveTowards(elapsed, duration, Time.deltaTime);
        transform.localPosition = start + range * AutoMotion.Ease.FromType(ease)(elapsed / duration);
        yield return 0;
      }
      // Whether the move ended normally or broke out for hurry mode, the token lands exactly on
      // the destination.
      transform.localPosition = to;
      State = TokenState.Ready;
    }

    // stop whatever we are doing
    public virtual void Stop(bool force = true) {
      if (State != TokenState.Ready) {
        State = TokenState.Ready;
        // force a stop of all coroutines, including ones we did not start
        if (force == true) {
          // This also ends any drag coroutine, since the state is no longer Dragging.
          StopAllCoroutines();
        }
      }
    }

    // stop moving
    public virtual void StopMove(bool force = true) {
      // By default (force true) this runs whatever the state is, and it stops only the last move
      // that was started.
      if (State != TokenState.Ready || force) {
        Log.Verbose($"Token.StopMove() State={State}, Location = {Location}, localPosition = {transform.localPosition}");
        // stop moving ...
        if (ThisMove != null) {
          StopCoroutine(ThisMove);
          State = TokenState.Ready;
        }
      }
    }

    // private members
    IEnumerator ThisMove = null;

    // properties setters and getters
    protected virtual TokenKind GetKind() {
      return kind;
    }

    protected virtual void SetKind(TokenKind value) {
      kind = value;
      // Only Stone, Flare and Booby are handled here. Stone keeps its current sprite, and all
      // three hide the number.
      switch (kind) {
      case TokenKind.Stone: {
          if (textNumber != null) {
            textNumber.gameObject.SetActive(false);
          }
          break;
        }
      case TokenKind.Flare:
      case TokenKind.Booby: {
          sprite.sprite = SpriteManager.Sprite(SpriteName(kind));
          if (textNumber != null) {
            textNumber.gameObject.SetActive(false);
          }
          break;
        }
      default: {
          Log.Error($"Token.SetKind kind={kind} not handled");
          break;
        }
      }
    }

    protected virtual TokenFlavor GetFlavor() {
      return flavor;
    }

    protected virtual void SetFlavor(TokenFlavor value) {
      flavor = value;
      switch (flavor) {
      // No sprite or colour change is made here; any earlier sprite stays in place.
      case TokenFlavor.None:
        // we don't do anything, it is largely for GameEditor
        break;
      case TokenFlavor.Circle:
      case TokenFlavor.Triangle:
      case TokenFlavor.Square: {
          sprite.sprite = SpriteManager.Sprite(SpriteName(flavor));
          sprite.color = Color;
          break;
        }
      // Booby flavors keep whatever sprite Kind assigned and only take the flavor colour.
      case TokenFlavor.BoobyCircle:
      case TokenFlavor.BoobyTriangle: {
          sprite.color = Color;
          break;
        }
      default: {
          Log.Error($"Token.SetFlavor({value}) unhandled flavor");
          break;
        }
      }
    }

    protected virtual int GetNumber() {
      return number;
    }

    protected virtual void SetNumber(int value) {
      number = value;

      if (textNumber != null) {
        bool oldActiveSelf = textNumber.gameObject.activeSelf;
        // The text is shown only for a non-negative number when ShowNumber is on. The text is
        // still updated while it is hidden.
        bool newActiveSelf = number >= 0 && ShowNumber;

        string newText = number.ToString();
        if (textNumber.text != newText) {
          Log.Debug($"Token.SetNumber({value}) setting sprite from={textNumber.text} to {newText}");
          textNumber.text = newText;
        }
        if (oldActiveSelf != newActiveSelf) {
          textNumber.gameObject.SetActive(newActiveSelf);
        }
      }
    }

    protected virtual int GetPower() {
      return power;
    }

    protected virtual void SetPower(int value) {
      power = value;
      // there is no presentation for power ...
    }

    protected virtual Color GetColor() {
      Log.Debug($"Token.GetColor(), number={number}, sprite.color={sprite.color}");
      // The flavour table decides the colour, and any value stored through SetColor is
      // overwritten. Alpha comes from the sprite, so fades are kept.
      color = flavorColors.none;
      switch (Flavor) {
      case TokenFlavor.Circle:
      case TokenFlavor.BoobyCircle: {
          color = flavorColors.circle;
          break;
        }
      case TokenFlavor.Square: {
          color = flavorColors.square;
          break;
        }
      case TokenFlavor.Triangle:
      case TokenFlavor.BoobyTriangle: {
          color = flavorColors.triangle;
          break;
        }
      case TokenFlavor.None: {
          color = flavorColors.none;
          break;
        }
      default: {
          Log.Error($"Token.GetColor Flavor={Flavor} not handled");
          break;
        }
      }
      return new Color(color.r, color.g, color.b, sprite.color.a);
    }

    protected virtual void SetColor(Color value) {
      color = value;
      UpdatePresentation(true);
    }
    protected virtual TokenSerializer GetSerializer() {
      // A new snapshot is made on each read, so changing the returned object does not affect the
      // token.
      return new TokenSerializer(this);
    }

    // we reset our properties based on what is passed in
    protected virtual void SetSerializer(TokenSerializer value) {
      // reset to nil
      kind = TokenKind.None;
      flavor = TokenFlavor.None;
      number = 0;
      charge = TokenCharge.None;
      power = 0;
      owner = null;
      // stamp the right values
      TokenSerializer token = BuildToken(value);
      // Kind is applied before Flavor because SetKind may replace the sprite that SetFlavor then
      // colours.
      Kind = token.Kind;
      Flavor = token.Flavor;
      Number = token.Number;
      Charge = token.Charge;
      Power = token.Power;
      Owner = token.Owner;
      UpdatePresentation(true);
      return;
    }

    // bottleneck to build a token consistent with rule constraints (consistent)
    protected virtual TokenSerializer BuildToken(TokenSerializer value) {
      // Rules are checked in order: a Void kind wins over everything, then Omega, then Pi numbers,
      // then the Pi and Omega flavours. For example, Number 17 becomes Kind Proto with Flavor
      // PiLemon. Flavor PiCherry with Number 3 becomes Number 16.
      // if the Kind is void, Number is 0
      if (value.Kind == TokenKind.Void) {
        value.Flavor = TokenFlavor.None;
        value.Number = 0;
        value.Charge = TokenCharge.None;
      }
      // numbers 19/20 are white/black Omegas
      else if (value.Number == 19 || value.Number == 20 || value.Flavor == TokenFlavor.OmegaWhite || value.Flavor == TokenFlavor.OmegaBlack) {
        value.Kind = TokenKind.Proto;
        value.Charge = TokenCharge.None;
        // When both Omega markers are present, white (19) takes precedence.
        if (value.Number == 19 || value.Flavor == TokenFlavor.OmegaWhite) {
          value.Number = 19;
          value.Flavor = TokenFlavor.OmegaWhite;
        }
        else {
          value.Number = 20;
          value.Flavor = TokenFlavor.OmegaBlack;
        }
      }
      // numbers 16/17/18 correspond to Pi Cherry Lemon Blueberry, all are protolarvae
      else if (value.Number >= 16) {
        value.Kind = TokenKind.Proto;
        switch (value.Number) {
        case 16: {
            value.Flavor = TokenFlavor.PiCherry;
            break;
          }
        case 17: {
            value.Flavor = TokenFlavor.PiLemon;
            break;
          }
        case 18: {
            value.Flavor = TokenFlavor.PiBlueberry;
            break;
          }
        case 19: {
            value.Flavor = TokenFlavor.OmegaWhite;
            break;
          }
        case 20: {
            value.Flavor = TokenFlavor.OmegaBlack;
            break;
          }
        }
      }
      // turn any Pi or Omega into a number, i.e. 16/17/18 19/20
      else if (value.Flavor == TokenFlavor.PiCherry) {
        value.Number = 16;
        value.Kind = TokenKind.Proto;
      }
      else if (value.Flavor == TokenFlavor.PiLemon) {
        value.Number = 17;
        value.Kind = TokenKind.Proto;
      }
      else if (value.Flavor == TokenFlavor.PiBlueberry) {
        value.Number = 18;
        value.Kind = TokenKind.Proto;
      }
      else if (value.Flavor == TokenFlavor.OmegaWhite) {
        value.Number = 19;
        value.Kind = TokenKind.Proto;
      }
      else if (value.Flavor == TokenFlavor.OmegaBlack) {
        value.Number = 20;
        value.Kind = TokenKind.Proto;
      }
      return value;
    }

    protected virtual Vector3 GetLocation() {
      return location;
    }

    protected virtual void SetLocation(Vector3 value) {
      location = value;
      if (textCoordinates != null) { 
        // Only x and y are shown, as "x:y".
        textCoordinates.SetText($"{location.x}:{location.y}");
      }
    }

    protected virtual bool GetShowNumber() {
      return showNumber;
    }

    protected virtual void SetShowNumber(bool value) {
      showNumber = value;
      if (textNumber != null) {
        bool oldActiveSelf = textNumber.gameObject.activeSelf;
        if (oldActiveSelf != value) {
          textNumber.gameObject.SetActive(value);
        }
      }
    }

    protected virtual bool GetCanTouch() {
      return true;
    }

    protected virtual bool GetShowShadow() {
      return showShadow;
    }

    protected virtual void SetShowShadow(bool value) {
      showShadow = value;
      if (spriteShadow != null) {
        bool oldActiveSelf = spriteShadow.gameObject.activeSelf;
        if (oldActiveSelf != value) {
          spriteShadow.gameObject.SetActive(value);
        }
      }
    }

    protected virtual TokenCharge GetCharge() {
      return charge;
    }

    protected virtual void SetCharge(TokenCharge value) {
      charge = value;
      if (textCharge != null) {
        // set text according to the charge of the token
        switch (charge) {
        case TokenCharge.Positive: {
            textCharge.sprite = SpriteManager.Sprite("Text-+");
            textCharge.gameObject.SetActive(true);
            break;
          }
        case TokenCharge.Negative: {
            textCharge.sprite = SpriteManager.Sprite("Text--");
            textCharge.gameObject.SetActive(true);
            break;
          }
        case TokenCharge.None: {
            textCharge.gameObject.SetActive(false);
            break;
          }
        default: {
            Log.Error($"Token.SetCharge(value: {value}) not handled");
            break;
          }
        }
      }
    }

    protected virtual bool GetSelectable() {
      return selectable;
    }

    
    protected virtual void SetSelectable(bool value) {
      selectable = value;
    }

    protected virtual bool GetMoveable() {
      return moveable;
    }

    protected virtual void SetMoveable(bool value) {
      moveable = value;
    }
    protected virtual string GetOwner() {
      return owner;
    }

    protected virtual void SetOwner(string value) {
      owner = value;

      // raise event setOwner
      tokenSetOwnerEvent.Token = this;
      Events.Raise(tokenSetOwnerEvent);
    }

    // pulse ---------------------------------------------------
    Tween tweenHighlight;

    public virtual void Pulse(TokenPulseKind pulseKind = TokenPulseKind.Punch) {
      Log.Verbose($"Token.Pulse(pulseKind: {pulseKind}) this {this}", gameObject);

      // kill a previous animation if it existed
      switch (pulseKind) {
      case TokenPulseKind.Punch: {
          PulseKill();
          // The punch tween is kept alive so PulseKill can still find it and kill it later.
          tweenHighlight = transform.DOPunchScale(new Vector3(0.15f, 0.15f, 0.15f), 0.4f, 5, 0f).SetAutoKill(false);
          break;
        }
      case TokenPulseKind.Up: {
          // The Up pulse scales to a uniform 1.15, which does not depend on designScale.
          transform.DOScale(1.15f, 0.15f);
          break;
        }
      case TokenPulseKind.Down: {
          transform.DOScale(designScale, 0.15f);
          break;
        }
      case TokenPulseKind.None: {
          // go back to design scale instantly (in the case where we touch down in the same spot)
          transform.DOScale(designScale, 0.0f);
          break;
        }
      default: {
          Log.Error($"Token.Pulse(pulseKind: {pulseKind}) this {this} unsupported TokenPulseKind", gameObject);
          break;
        }
      }
    }

    public virtual void PulseKill() {
      if (tweenHighlight != null) {
        tweenHighlight.Kill();
        // The scale snaps back to design scale only when a punch tween has been recorded.
        transform.DOScale(designScale, 0.0f);
      }
    }

    // Printing
    public override string ToString() {
      return ($"{base.ToString()}, State={State}, Kind={Kind}, Flavor={Flavor}, Number={Number}, Power={Power}, Owner={Owner}, " +
              $"position={transform.localPosition}, scale={transform.localScale}, color={sprite.color}, sortingOrder={sprite.sortingOrder}, " +
              $"location={location}");
    }
  }
}
