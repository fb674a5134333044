import email, os, signal, sqlite3, subprocess, time, urllib.error, urllib.parse, urllib.request, uuid

import pytest

ROOT = os.path.join(os.path.dirname(os.path.abspath(__file__)), '..')
DATA = os.path.join(ROOT, 'src', 'App_Data')
SITE = 'http://127.0.0.1:8080'


def get(path, form=None):
    data = urllib.parse.urlencode(form).encode() if form is not None else None
    try:
        with urllib.request.urlopen(SITE + path, data, timeout=120) as response:
            return response.status, response.read().decode()
    except urllib.error.HTTPError as e:
        return e.code, e.read().decode()


def rows(sql, *values):
    with sqlite3.connect(os.path.join(DATA, 'VelneVel.db')) as db:
        return db.execute(sql, values).fetchall()


@pytest.fixture(scope='module', autouse=True)
def site():
    run = subprocess.Popen([os.path.join(ROOT, 'run')], start_new_session=True)
    for _ in range(120):
        try:
            if get('/')[0] == 200:
                break
        except OSError:
            pass
        time.sleep(1)
    yield
    run.send_signal(signal.SIGTERM)
    run.wait(30)


def test_pages_open_from_the_menu():
    for path, heading in [('/', 'VelneVel'), ('/Home/AboutUs', 'About Us'), ('/Home/Gallery', 'Gallery'),
                          ('/Home/Umrah', 'Umrah'), ('/Home/Ziyarat', 'Ziyarat')]:
        status, page = get(path)
        assert status == 200 and '<h1>%s</h1>' % heading in page
        for link in ['/Home/AboutUs', '/Home/Gallery', '/Home/Haj', '/Home/Umrah', '/Home/Ziyarat', '/Home/ContactUs']:
            assert 'href="%s"' % link in page


def test_haj_enquiry_is_stored():
    address = '%s@visitor.example' % uuid.uuid4().hex
    assert 'Thanks! for Contacting' in get('/Home/Haj', {'email': address, 'mob': '0123'})[1]
    assert 'Thanks! for Contacting' in get('/Home/Haj', {'email': address})[1]
    assert [r[:2] for r in rows('select * from cto where email = ?', address)] == [(address, '0123'), (address, '')]


def test_contact_is_stored_and_mailed():
    address = '%s@visitor.example' % uuid.uuid4().hex
    assert 'Thanks! for contacting.' in get('/Home/ContactUs', {'name': 'Amina', 'email': address, 'mob': '0456', 'msg': 'Two seats'})[1]
    assert [r[:4] for r in rows('select * from contact where email = ?', address)] == [('Amina', address, '0456', 'Two seats')]
    mails = [email.message_from_binary_file(open(os.path.join(DATA, 'mail', 'new', f), 'rb')) for f in os.listdir(os.path.join(DATA, 'mail', 'new'))]
    body = [m.get_payload() for m in mails if m['To'] == address][0]
    assert 'Amina' in body and '0456' in body and 'Two seats' in body
    assert 'mail not send' in get('/Home/ContactUs', {'name': 'Amina', 'email': address + ' x', 'mob': '0456', 'msg': 'm'})[1]
    assert rows('select name from contact where email = ?', address + ' x') == [('Amina',)]


def test_unhandled_error_shows_error_view():
    rows('alter table cto rename to cto_away')
    try:
        status, page = get('/Home/Haj', {'email': 'a@visitor.example', 'mob': '1'})
    finally:
        rows('alter table cto_away rename to cto')
    assert status == 500 and '<h1>Error</h1>' in page
