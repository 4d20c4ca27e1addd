// Shows a photo large over the page; a click on it closes it again.
function showPhoto(link) {
  var viewer = document.getElementById('viewer');
  viewer.getElementsByTagName('img')[0].src = link.href;
  viewer.style.display = 'block';
  return false;
}
